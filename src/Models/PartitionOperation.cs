/*
 * One selectable partition operation in a list: its type plus an enabled flag that starts true and
 * notifies only on change; selection state comes from SelectedBindBase.
 */
using System;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 单个分区操作
    /// </summary>
    public class PartitionOperation : SelectedBindBase
    {
        private bool _isEnabled = true;

        /// <summary>
        /// 操作类型
        /// </summary>
        public PartitionOperationType Type { get; set; }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled 
        {
            get=>_isEnabled;
            set
            {
                if(_isEnabled != value)
                {
                    _isEnabled = value;
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }
    }
}
