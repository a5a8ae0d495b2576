/*
 * Pre-renders map marker images as PNG files, one per magnitude from 1.0 to 8.9 in steps of 0.1,
 * into a Markers folder under the personal data directory. Generate walks through the magnitudes.
 * GenerateForMagnitude draws the magnitude text onto a base drawable chosen by its whole-number
 * part and saves the result. Files that already exist are skipped, so only missing icons are
 * drawn. GetIconFileNameForMagnitude builds the same path the generator writes to, so callers can
 * find an icon by its magnitude.
 */
using System;
using System.IO;
using Android.Graphics;
using com.brilavan.utils;

namespace OzQuake
{
    public class MarkerGenerator
    {
        public static void Generate()
        {
            Console.WriteLine("Started Generate");
            var folder = GetIconsFolder();

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // Integer steps avoid floating-point drift. The values 10 to 89 divided by 10 give 1.0
            // to 8.9, which is 80 icons in all.
            for (var magnitude = 10; magnitude < 90; magnitude++)
            {
                GenerateForMagnitude(magnitude/10.0);
            }
            Console.WriteLine("Completed Generate");
        }

        public static string GetIconFileNameForMagnitude(double magnitude)
        {
            // For example, 5.0 maps to Markers/5.0.png. The F1 format produces one name for each
            // tenth the generator writes.
            return Path.Combine(GetIconsFolder(), magnitude.ToString("F1") + ".png");
        }

        private static string GetIconsFolder() => System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Markers";

        private static void GenerateForMagnitude(double magnitude)
        {
            var fileName = GetIconFileNameForMagnitude(magnitude);
            if (File.Exists(fileName))
            {
                return;
            }

            Console.WriteLine("GenerateForMagnitude: " + magnitude);
            // The cast truncates, so 3.0 through 3.9 all use the drawable m3.
            var mapIconName = "m" + (int)magnitude; // "m1".."m8"

            var icon = MyApplication.AppContext.Resources.GetIdentifier(mapIconName, "drawable", MyApplication.AppContext.PackageName); // Highest value for mapIconName will be "m8"

            var magText = magnitude.ToString("F1");
            var textSize =  9f;
            var color = Color.White;
            // Markers for magnitudes 3.x and 4.x get gray text instead of white.
            if ((int)magnitude == 3 || (int)magnitude == 4)
            {
                color = Color.Rgb(102,102,102);
            }

            var resources = MyApplication.AppContext.Resources;
            var scale = resources.DisplayMetrics.Density;

            var markerImage = BitmapFactory.DecodeResource(resources, icon);
            var config = markerImage.GetConfig();
            if (config == null)
            {
                config = Bitmap.Config.Argb8888;
            }
            // Bitmaps decoded from resources are immutable, so a mutable copy is needed before a
            // Canvas can draw on it. When the config is null, the copy uses ARGB_8888.
            markerImage = markerImage.Copy(config, true);
            var canvas = new Canvas(markerImage);

            var paint = new Paint(PaintFlags.AntiAlias);
            paint.Color = color;
            // The text size scales with screen density. At density 2.0 the base size 9 becomes 18
            // px.
            paint.TextSize = (int)(textSize * scale);
            var bounds = new Rect();
            paint.GetTextBounds(magText, 0, magText.Length, bounds);
            // Centering is approximate. A 40 px wide marker with 20 px of text gives x = (int)(20
            // * 0.49) = 9. The y value is a baseline, because DrawText draws text from its
            // baseline.
            var x = (int)((markerImage.Width - bounds.Width()) * 0.49);
            var y = (int)((markerImage.Height + bounds.Height()) * 0.35);

            canvas.DrawText (magText, x, y, paint);

            try
            {
                ExportBitmapAsPNG(markerImage, fileName);
                Console.WriteLine("Saved as " + fileName);
            }
            catch (Exception ex)
            {
                // A failed export is only logged and does not stop the loop over the remaining
                // magnitudes.
                Console.WriteLine("Not saved as " + fileName + ", error: " + ex.Message);
            }
        }

        private static void ExportBitmapAsPNG(Bitmap bitmap, string filePath)
        {
            var stream  = new FileStream(filePath, FileMode.Create);
            // The quality value of 100 has no effect on PNG, which is lossless.
            bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            stream.Close();
        }
    }
}
