/*
 * One SMART attribute row for display: name, status, worst value and original value, each
 * notifying only when the new value differs; selection comes from SelectedBindBase.
 */
namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// 展示的专门属性
    /// </summary>
    public class ShowAttribute : SelectedBindBase
    {
        /// <summary>
        /// No initializers: a new row starts with status at the enum default 0, both values at 0
        /// and a null name.
        /// </summary>
        AttributeStatus attributeStatus;
        double _worstValue;
        string attributesName;
        double originValue;

        /// <summary>
        /// 表示的状态
        /// </summary>
        public AttributeStatus AttributeStatus
        {
            get => attributeStatus;
            set
            {
                if (value != attributeStatus)
                {
                    attributeStatus = value;
                    RaisePropertyChanged(nameof(AttributeStatus));
                }
            }
        }

        /// <summary>
        /// 最差值
        /// </summary>
        public double WorstValue
        {
            get => _worstValue;
            set
            {
                // Double comparison with != means assigning NaN always notifies again, since NaN
                // never equals itself; 0.0 and -0.0 count as equal.
                if (value != _worstValue)
                {
                    _worstValue = value;
                    RaisePropertyChanged(nameof(WorstValue));
                }
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string AttributesName
        {
            get => attributesName;
            set
            {
                // Names are compared by content, so an equal name in a new string raises nothing.
                if (value != attributesName)
                {
                    attributesName = value;
                    RaisePropertyChanged(nameof(AttributesName));
                }
            }
        }

        /// <summary>
        /// 原始值
        /// </summary>
        public double OriginValue
        {
            get => originValue;
            set
            {
                if (value != originValue)
                {
                    originValue = value;
                    RaisePropertyChanged(nameof(OriginValue));
                }
            }
        }
    }
}
