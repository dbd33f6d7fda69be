/*
 * Base for list items carrying two selection states, a plain IsSelected and a nullable
 * IsSelectedCheck. Both notify only on change, and IgnoreDataMember keeps both out of
 * data-contract serialization.
 */
using System.Runtime.Serialization;
using TS.MvvmLight;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 基于实现选中逻辑按钮
    /// </summary>
    public abstract class SelectedBindBase : BindBase
    {
        private bool _isSelected;
        /// <summary>
        /// Starts as false rather than null, so a new item's checkbox begins unchecked rather than
        /// in the third state.
        /// </summary>
        private bool? _isSelectedCheck = false;

        /// <summary>
        /// 是否选中
        /// </summary>
        [IgnoreDataMember]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        [IgnoreDataMember]
        public bool? IsSelectedCheck
        {
            get => _isSelectedCheck;
            set
            {
                if (_isSelectedCheck != value)
                {
                    _isSelectedCheck = value;
                    RaisePropertyChanged(nameof(IsSelectedCheck));
                }
            }
        }
    }
}
