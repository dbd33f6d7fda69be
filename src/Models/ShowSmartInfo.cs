/*
 * Collects one disk's SMART values for display: temperature, health status, read and write totals,
 * a rate, drive letter, power count, power-on hours, supported features and a list of
 * ShowAttribute rows. Each scalar setter notifies only when the value changes. The list setter
 * compares references.
 */
using System.Collections.Generic;

namespace WindowsPartitionManager.Models
{
    /// <summary>
    /// Smart展示的基本信息
    /// </summary>
    public class ShowSmartInfo : SelectedBindBase
    {
        /// <summary>
        /// No initializers, so a new object shows zeros and null strings until set, and nothing
        /// here keeps these values within any range.
        /// </summary>
        int tempreture;
        /// <summary>
        /// Status is a plain integer; this class defines no mapping from it to health levels.
        /// </summary>
        int status;
        double totalWriteData;
        double totalReadData;
        long readAndWriteRate;
        string driveLetter;
        long powerCount;
        long powerTimeOnHours;
        string supportFeatures;

        /// <summary>
        /// 温度
        /// </summary>
        public int Tempreture
        {
            get => tempreture;
            set
            {
                // Temperature is an integer, so a fractional reading cannot be stored as is.
                if (value != tempreture)
                {
                    tempreture = value;
                    RaisePropertyChanged(nameof(Tempreture));
                }
            }
        }

        /// <summary>
        /// 健康状态
        /// </summary>
        public int Status
        {
            get => status;
            set
            {
                if (value != status)
                {
                    status = value;
                    RaisePropertyChanged(nameof(Status));
                }
            }
        }

        /// <summary>
        /// 总共写入的数据
        /// </summary>
        public double TotalWriteData
        {
            get => totalWriteData;
            set
            {
                // Double comparison: assigning NaN notifies every time, because NaN never equals
                // itself.
                if (value != totalWriteData)
                {
                    totalWriteData = value;
                    RaisePropertyChanged(nameof(TotalWriteData));
                }
            }
        }

        /// <summary>
        /// 总共读取的数据
        /// </summary>
        public double TotalReadData
        {
            get => totalReadData;
            set
            {
                if (value != totalReadData)
                {
                    totalReadData = value;
                    RaisePropertyChanged(nameof(TotalReadData));
                }
            }
        }

        /// <summary>
        /// 读写率
        /// </summary>
        public long ReadAndWriteRate
        {
            get => readAndWriteRate;
            set
            {
                if (value != readAndWriteRate)
                {
                    readAndWriteRate = value;
                    RaisePropertyChanged(nameof(ReadAndWriteRate));
                }
            }
        }

        /// <summary>
        /// 盘符
        /// </summary>
        public string DriveLetter
        {
            get => driveLetter;
            set
            {
                if (value != driveLetter)
                {
                    driveLetter = value;
                    RaisePropertyChanged(nameof(DriveLetter));
                }
            }
        }

        /// <summary>
        /// 通电次数
        /// </summary>
        public long PowerCount
        {
            get => powerCount;
            set
            {
                if (value != powerCount)
                {
                    powerCount = value;
                    RaisePropertyChanged(nameof(PowerCount));
                }
            }
        }

        /// <summary>
        /// 通电小时数
        /// </summary>
        public long PowerTimeOnHours
        {
            get => powerTimeOnHours;
            set
            {
                // Power count and power-on hours are separate counters; neither is derived from
                // the other here.
                if (value != powerTimeOnHours)
                {
                    powerTimeOnHours = value;
                    RaisePropertyChanged(nameof(PowerTimeOnHours));
                }
            }
        }

        /// <summary>
        /// 支持特征
        /// </summary>
        public string SupportFeatures
        {
            get => supportFeatures;
            set
            {
                if (value != supportFeatures)
                {
                    supportFeatures = value;
                    RaisePropertyChanged(nameof(SupportFeatures));
                }
            }
        }

        /// <summary>
        /// 展示的属性
        /// </summary>
        private List<ShowAttribute> showAttributeCollection = new List<ShowAttribute>();

        /// <summary>
        /// 展示的属性
        /// </summary>
        public List<ShowAttribute> ShowAttributeCollection
        {
            // Starts as an empty list and is null only if a caller assigns null.
            get => showAttributeCollection;
            set
            {
                // Compares references, not contents. A List raises no change events of its own, so
                // adding or removing rows in the current list notifies nothing, and assigning the
                // same instance back is also silent. Bindings see new rows only when a different
                // list object is assigned.
                if (value != showAttributeCollection)
                {
                    showAttributeCollection = value;
                    RaisePropertyChanged(nameof(ShowAttributeCollection));
                }
            }
        }
    }
}
