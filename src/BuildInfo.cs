/*
 * Holds fixed mod metadata (name, author, version), with company and download link left null.
 */
namespace Taser
{
    public static class BuildInfo
    {
        public const string Name = "Taser";
        public const string Author = "Raldaren & Selrelia" ;
        public const string Company = null;
        public const string Version = "1.0.0";
        public const string DownloadLink = null;
    }
}
