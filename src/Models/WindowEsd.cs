/*
 * Plain data holder with only string auto-properties, including Size and IsRetailOnly, so any
 * numeric or yes/no meaning is left to the reading code; it raises no change notices.
 */
namespace WindowsPartitionManager.Models
{
    public class WindowEsd
    {
        public string FileName { get; set; }

        public string LanguageCode { get; set; }
        public string Language { get; set; }
        public string Edition { get; set; }
        public string Architecture { get; set; }
        public string Size { get; set; }
        public string Sha1 { get; set; }
        public string FilePath { get; set; }

         public string Architecture_Loc { get; set; }
        public string Edition_Loc { get; set; }

        public string IsRetailOnly { get; set; }
    }
}
