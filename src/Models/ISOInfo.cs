namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// ISO 信息
    /// </summary>
    public class ISOInfo : SelectedBindBase
    {
        /// <summary>
        /// IsSelect is separate from the inherited IsSelected and IsSelectedCheck; it is the only
        /// property here that raises, the others do not notify bindings.
        /// </summary>
        private bool isSelect;

        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// ISO路径
        /// </summary>
        public string ISOPath { get; set; }
        /// <summary>
        /// ISO大小
        /// </summary>
        public double ISOSize { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect
        {
            get => isSelect;
            set
            {
                if (isSelect != value)
                {
                    isSelect = value;
                    RaisePropertyChanged(nameof(IsSelect));
                }
            }
        }
    }
}
