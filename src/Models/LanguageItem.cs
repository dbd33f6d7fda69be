using TS.Language;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 语言项
    /// </summary>
    public class LanguageItem : SelectedBindBase
    {
        /// <summary>
        /// 语言项详情
        /// </summary>
        public LanguageItemInfo Info { get; set; }

    }
}
