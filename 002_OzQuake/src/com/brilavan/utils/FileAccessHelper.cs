/*
 * Returns a path in the app's personal folder for a named file, first copying the asset of the
 * same name there if the file does not yet exist.
 */
using System;
using System.IO;
using Android.App;

namespace com.brilavan.utils
{
    public class FileAccessHelper
    {
        static string _filename;

        public static string GetLocalFilePath(string filename)
        {
            string docFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string filePath = Path.Combine(docFolder, filename);

            // Must be set before the copy, which reads the asset name from this shared static
            // field rather than from a parameter.
            _filename = filename;
            CopyDatabaseIfNotExists(filePath);

            return filePath;
        }

        private static void CopyDatabaseIfNotExists(string dbPath)
        {
            // An existing file is never overwritten, so a changed asset does not replace a copy
            // already made.
            if (!File.Exists(dbPath))
            {
                using (BinaryReader br = new BinaryReader(Android.App.Application.Context.Assets.Open(_filename)))
                {
                    using (BinaryWriter bw = new BinaryWriter(new FileStream(dbPath, FileMode.Create)))
                    {
                        byte[] buffer = new byte[2048];
                        int length = 0;

                        // Copies in 2048-byte chunks until Read returns 0; the last chunk writes
                        // only length bytes.
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }
                    }
                }
            }
        }

    }
}
