/*
 * Fills a cluster-size ComboBox from three bound values: a file system type, a size held as a
 * double, and the ComboBox itself. Convert picks a helper for the file system, and the helper
 * returns a tuple of three parts: a dictionary from cluster size in bytes to its display label,
 * the index of the default entry in ascending key order, and the file system type. The items are
 * written straight into the ComboBox, and the tuple is kept in ComboBox.Tag so the next call can
 * tell whether the list really changed. Convert returns Binding.DoNothing on every path, so its
 * only effect is on the ComboBox.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using WindowsPartitionManager.Models;
using static WindowsPartitionManager.Helper.Constants;
using System.Collections.ObjectModel;
namespace WindowsPartitionManager.Converters
{
    public class ClusterItemsSourceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Exactly three values are required, in the order type, size, ComboBox; any other
            // count leaves the ComboBox as it is.
            if (values == null || values.Length != 3)
            {
                return Binding.DoNothing;
            }
            // Each value must have this exact runtime type. A size boxed as an int or long, or an
            // unset binding value, fails the double test, and nothing is changed.
            if (values[0] is FileSystemType fileSystemType && values[1] is double size && values[2] is ComboBox comboBox)
            {
                Tuple<Dictionary<long, string>, int, FileSystemType> clusters = null;
                // Only NTFS, FAT16, FAT32 and exFAT produce a table. Any other FileSystemType
                // leaves clusters null, so the ComboBox items and Tag stay untouched.
                switch (fileSystemType)
                {
                    case FileSystemType.NTFS:
                        clusters = GetNTFSCluster(size);
                        break;
                    case FileSystemType.FAT16:
                        clusters = GetFAT16Cluster(size);
                        break;
                    case FileSystemType.FAT32:
                        // FAT32 takes its table from GetDefaultFAT32Cluster, which offers a single
                        // cluster size chosen by size band.
                        clusters = GetDefaultFAT32Cluster(size);
                        break;
                    case FileSystemType.exFAT:
                        clusters = GetEXFATCluster(size);
                        break;
                    default:
                        break;
                }

                //系统，大小没有变化的情况，不需要重新创建items
                if (clusters != null)
                {
                    // Tag carries the tuple from the previous call. On the first call, or when Tag
                    // holds something of another type, the cast gives null and the list is built
                    // from scratch.
                    var oldClusters = comboBox.Tag as Tuple<Dictionary<long, string>, int, FileSystemType>;
                    if (oldClusters == null)
                    {
                        ObservableCollection<ClusterItem> items = new ObservableCollection<ClusterItem>();
                        // Keys are sorted ascending because the default index in Item2 counts
                        // positions in ascending order, and a Dictionary does not promise any
                        // enumeration order.
                        foreach (long key in clusters.Item1.Keys.OrderBy(p => p))
                        {
                            items.Add(new ClusterItem() { Key = key, Value = clusters.Item1[key] });
                        }
                        comboBox.ItemsSource = items;
                        // Setting the default here means every rebuild discards the user's earlier
                        // choice. For example, exFAT at 20 GB gives index 3, which in the sorted
                        // list is 32K.
                        comboBox.SelectedIndex = clusters.Item2;
                    }
                    else if (oldClusters.Item3 != fileSystemType || oldClusters.Item2 != clusters.Item2 || oldClusters.Item1.Count != clusters.Item1.Count ||
                        !oldClusters.Item1.All(p => clusters.Item1.ContainsKey(p.Key)))
                    {
                        // The list is rebuilt only when the file system, default index, entry
                        // count or key set differs; with equal counts, every old key being present
                        // means the key sets match. Example: NTFS going from 10 TB to 12 TB keeps
                        // the same five keys and index 0, so the items and the current selection
                        // survive. Going to 20 TB drops 4096, the counts differ (4 against 5), and
                        // the list is rebuilt with 8K selected.
                        ObservableCollection<ClusterItem> items = new ObservableCollection<ClusterItem>();
                        foreach (long key in clusters.Item1.Keys.OrderBy(p => p))
                        {
                            items.Add(new ClusterItem() { Key = key, Value = clusters.Item1[key] });
                        }
                        comboBox.ItemsSource = items;
                        comboBox.SelectedIndex = clusters.Item2;
                    }
                    // Tag is refreshed even when nothing was rebuilt, so each comparison is made
                    // against the most recent table.
                    comboBox.Tag = clusters;
                }

            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// Starts from all five NTFS sizes, 4K to 64K, and drops the smallest ones as the size
        /// passes 16, 32, 64 and 128 TB. Example: 50 TB is over 32 TB but within 64 TB, so 4096 and
        /// 8192 are removed and 16K becomes the default. Exactly 16 TB keeps all five, because the
        /// first test is a strict greater-than.
        /// </summary>
        private static Tuple<Dictionary<long, string>, int, FileSystemType> GetNTFSCluster(double size)
        {
            Dictionary<long, string> clusters = new Dictionary<long, string>
            {
                {4096,"4K"},
                {8192,"8K" },
                {16384,"16K"},
                {32768,"32K" },
                {65536,"64K" },
            };
            // The bands are cumulative: each wider band removes one more size from the low end,
            // ending with only 64K above 128 TB.
            if (size > (16 * TB))
            {
                if (size <= (32 * TB))
                {
                    clusters.Remove(4096);
                }
                else if (size <= (64 * TB))
                {
                    clusters.Remove(4096);
                    clusters.Remove(8192);
                }
                else if (size <= (128 * TB))
                {
                    clusters.Remove(4096);
                    clusters.Remove(8192);
                    clusters.Remove(16384);
                }
                else
                {
                    clusters.Remove(4096);
                    clusters.Remove(8192);
                    clusters.Remove(16384);
                    clusters.Remove(32768);
                }
            }

            // Index 0 always lands on the smallest surviving key, because Convert sorts the keys
            // ascending before applying it.
            return Tuple.Create(clusters, 0, FileSystemType.NTFS);
        }
        /// <summary>
        /// Chooses both the offered sizes and a default index by size band; the index counts into
        /// the ascending keys. Up to 16 TB all eight sizes from 4K to 512K are offered. The default
        /// moves from 4K (under 128 MB, index 0) to 32K (up to 32 GB, index 3) to 128K (up to 16
        /// TB, index 5).
        /// </summary>
        private static Tuple<Dictionary<long, string>, int, FileSystemType> GetEXFATCluster(double size)
        {
            //https://docs.microsoft.com/zh-cn/windows/win32/fileio/exfat-specification#:~:text=%20exFAT%20is%20built%20using%20the%20following%20terms%3A,exFAT%20defines%20three%20basic%20structures%20%E2%80%93%20Sectors%2C...%20More%20?msclkid=42d4d8d0cfe511eca8ba8b67d211b34b
            int index = 0;
            Dictionary<long, string> clusters = null;
            // The first band is strict (under 128 MB), but every later bound is inclusive, so
            // exactly 32 GB still takes index 3 and 32K.
            if (size < (128 * MB))
            {
                index = 0;
                clusters = new Dictionary<long, string>
                {
                    {4096,"4K"},
                    {8192,"8K" },
                    {16384,"16K"},
                    {32768,"32K" },
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }
            else if (size <= (32 * GB))
            {
                index = 3;
                clusters = new Dictionary<long, string>
                {
                    {4096,"4K"},
                    {8192,"8K" },
                    {16384,"16K"},
                    {32768,"32K" },
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }
            else if (size <= (16 * TB))
            {
                index = 5;
                clusters = new Dictionary<long, string>
                {
                    {4096,"4K"},
                    {8192,"8K" },
                    {16384,"16K"},
                    {32768,"32K" },
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }
            else if (size <= (32 * TB))
            {
                // From here each band removes the smallest remaining size and lowers the index by
                // one, so the default stays on 128K. The bands run 8K to 512K with index 4, then
                // from 16K with index 3, then from 32K with index 2, and above 128 TB from 64K
                // with index 1.
                index = 4;
                clusters = new Dictionary<long, string>
                {
                    {8192,"8K" },
                    {16384,"16K"},
                    {32768,"32K" },
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }
            else if (size <= (64 * TB))
            {
                index = 3;
                clusters = new Dictionary<long, string>
                {
                    {16384,"16K"},
                    {32768,"32K" },
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }
            else if (size <= (128 * TB))
            {
                index = 2;
                clusters = new Dictionary<long, string>
                {
                    {32768,"32K" },
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }
            else
            {
                index = 1;
                clusters = new Dictionary<long, string>
                {
                    {65536,"64K" },
                    {131072,"128K" },
                    {262144,"256K" },
                    {524288,"512K" },
                };
            }

            return Tuple.Create(clusters, index, FileSystemType.exFAT);
        }

        /// <summary>
        /// Offers a sliding window of FAT16 cluster sizes that moves up as the size grows, with
        /// upper bounds from 16 MB to 2 GB. The index is always 0, so the smallest size in the
        /// window is preselected. Example: 100 MB is not under 64 MB but is under 128 MB, giving
        /// 2K, 4K, 8K and 16K with 2K selected. At 2 GB or more only 64K is left.
        /// </summary>
        private static Tuple<Dictionary<long, string>, int, FileSystemType> GetFAT16Cluster(double size)
        {
            //https://docs.microsoft.com/zh-cn/office/client-developer/windows/enabling-long-names-in-fat?msclkid=3bf4d2f9cfe511eca25f3ca80ff897bb
            //https://docs.microsoft.com/zh-cn/windows-server/storage/file-server/ntfs-overview?msclkid=b136cb8acfe411eca910f26bd3d8b3f5#support-for-large-volumes

            Dictionary<long, string> clusters = null;
            // Each bound is a strict less-than, so exactly 16 MB already falls into the next
            // window, 512 bytes to 4K.
            if (size < (16 * MB))
            {
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes"},
                    {1024,"1K" },
                    {2048,"2K"}
                };
            }
            else if (size < (32 * MB))
            {
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes"},
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"}
                };
            }
            else if (size < (64 * MB))
            {
                clusters = new Dictionary<long, string>
                {
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"}
                };
            }
            else if (size < (128 * MB))
            {
                clusters = new Dictionary<long, string>
                {
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"}
                };
            }
            else if (size < (256 * MB))
            {
                clusters = new Dictionary<long, string>
                {
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"}
                };
            }
            else if (size < (512 * MB))
            {
                clusters = new Dictionary<long, string>
                {
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"},
                    {65536,"64K"},
                };
            }
            else if (size < (1 * GB))
            {
                clusters = new Dictionary<long, string>
                {
                    {16384,"16K"},
                    {32768,"32K"},
                    {65536,"64K"},
                };
            }
            else if (size < (2 * GB))
            {
                clusters = new Dictionary<long, string>
                {
                    {32768,"32K"},
                    {65536,"64K"}
                };
            }
            else
            {
                clusters = new Dictionary<long, string>
                {
                    {65536,"64K"}
                };
            }

            return Tuple.Create(clusters, 0, FileSystemType.FAT16);

        }
        private static Tuple<Dictionary<long, string>, int, FileSystemType> GetFAT32Cluster(double size)
        {
            int index = 0;
            Dictionary<long, string> clusters = null;

            //https://support.microsoft.com/zh-cn/topic/default-cluster-size-for-ntfs-fat-and-exfat-9772e6f1-e31a-00d7-e18f-73169155af95?msclkid=85f29a0ecff011eca94f86aabc1d2df6
            if (size < (68.00 * MB))
            {
                index = 0;
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes" }
                };
            }
            else if (size >= (68.00 * MB) && size < (132.00 * MB))
            {
                //人工添加
                index = 1;
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes" },
                    {1024,"1K" }
                };
            }
            else if (size >= (132.00 * MB) && size < (260 * MB))
            {
                //人工添加
                index = 2;
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes" },
                    {1024,"1K" },
                    {2048,"2K"}
                };
            }
            else if (size >= (260 * MB) && size < (516 * MB))
            {
                index = 3;
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes" },
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"}
                };
            }
            else if (size >= (516 * MB) && size < (1028 * MB))
            {
                index = 3;
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes" },
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"}
                };
            }
            else if (size >= (1028 * MB) && size < (2.00 * GB))
            {
                index = 3;
                clusters = new Dictionary<long, string>
                {
                    {512,"512Bytes" },
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                };
            }
            else if (size >= (2.00 * GB) && size < (2052 * MB))
            {
                index = 2;
                clusters = new Dictionary<long, string>
                {
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                };
            }
            else if (size >= (2052 * MB) && size < (4.00 * GB))
            {
                index = 2;
                clusters = new Dictionary<long, string>
                {
                    {1024,"1K" },
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"},
                };
            }
            else if (size >= (4.00 * GB) && size < (4100 * MB))
            {
                index = 1;
                clusters = new Dictionary<long, string>
                {
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"},
                };
            }
            else if (size >= (4100 * MB) && size <= (8.00 * GB))
            {
                index = 1;
                clusters = new Dictionary<long, string>
                {
                    {2048,"2K"},
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"},
                    {65536,"64K"}
                };
            }
            else if (size > 8 * GB && size <= 16350 * MB)
            {

                clusters = new Dictionary<long, string>
                {
                    {4096,"4K"},
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"},
                    {65536,"64K"}
                };
            }
            else if (size > 16350 * MB && size <= 32670 * MB)
            {
                clusters = new Dictionary<long, string>
                {
                    {8192,"8K"},
                    {16384,"16K"},
                    {32768,"32K"},
                    {65536,"64K"}
                };
            }
            else
            {
                clusters = new Dictionary<long, string>
                {
                    {16384,"16K"},
                    {32768,"32K"},
                    {65536,"64K"}
                };
            }

            return Tuple.Create(clusters, index, FileSystemType.FAT32);
        }

        /// <summary>
        /// Returns a single FAT32 cluster size per band, with index 0: 4K under 512 GB, 16K under 2
        /// TB, 64K under 8 TB. Because each table has one entry, a size change rebuilds the
        /// ComboBox only when it crosses one of these bounds.
        /// </summary>
        private static Tuple<Dictionary<long, string>, int, FileSystemType> GetDefaultFAT32Cluster(double size)
        {
            int index = 0;
            Dictionary<long, string> clusters = null;

            //https://support.microsoft.com/zh-cn/topic/default-cluster-size-for-ntfs-fat-and-exfat-9772e6f1-e31a-00d7-e18f-73169155af95?msclkid=85f29a0ecff011eca94f86aabc1d2df6

            if (size < (512 * GB))
            {
                clusters = new Dictionary<long, string>
                {
                    {4096,"4K"},
                };
            }
            else if (size < (2 * TB))
            {
                clusters = new Dictionary<long, string>
                {
                    {16384,"16K"},
                };
            }
            else if (size < (8 * TB))
            {
                clusters = new Dictionary<long, string>
                {
                    {65536,"64K"},
                };
            }
            return Tuple.Create(clusters, index, FileSystemType.FAT32);
        }

        /// <summary>
        /// 并不支持
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
