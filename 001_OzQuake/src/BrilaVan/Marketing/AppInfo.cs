namespace BrilaVan.Marketing
{
    /// <summary>
    /// One of the maker's other apps, as the marketing service lists it.
    /// </summary>
    public class AppInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public byte[] Icon { get; set; }
    }
}
