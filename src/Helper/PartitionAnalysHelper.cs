using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Draws the cluster map of the partition analysis.
    /// </summary>
    public static class PartitionAnalysHelper
    {
        /// <summary>
        /// Height of the map in pixels: that of its ItemsControl in PartitionAnalysTaskView.
        /// </summary>
        private const double MapHeight = 120d;

        /// <summary>
        /// One column per cluster area, 1 pixel wide, so area i spans x = i to i + 1 (the mouse
        /// x picks the area under it). Each column is filled from the bottom in the share of its
        /// clusters that is allocated. The first path holds the free parts (grey) and the second
        /// the allocated parts (ProductBrush); both span the same area and are meant to lie on
        /// top of each other.
        /// </summary>
        public static ObservableCollection<Path> StreamGeometryDraw(List<ClusterAreaInfo> clusterAreaInfos)
        {
            var freeGeometry = new StreamGeometry();
            var usedGeometry = new StreamGeometry();
            using (StreamGeometryContext free = freeGeometry.Open())
            using (StreamGeometryContext used = usedGeometry.Open())
            {
                for (int i = 0; i < clusterAreaInfos.Count; i++)
                {
                    ClusterAreaInfo area = clusterAreaInfos[i];
                    double usedHeight = area.Count_total > 0 ? MapHeight * area.count_used / area.Count_total : 0;
                    AddColumn(free, i, 0, MapHeight - usedHeight);
                    AddColumn(used, i, MapHeight - usedHeight, MapHeight);
                }
            }
            freeGeometry.Freeze();
            usedGeometry.Freeze();
            return new ObservableCollection<Path>
            {
                new Path { Data = freeGeometry, Fill = Brushes.LightGray },
                new Path { Data = usedGeometry, Fill = (Brush)Application.Current.FindResource("ProductBrush") }
            };
        }

        /// <summary>
        /// Adds the rectangle from (x, top) to (x + 1, bottom).
        /// </summary>
        private static void AddColumn(StreamGeometryContext context, double x, double top, double bottom)
        {
            context.BeginFigure(new Point(x, top), true, true);
            context.PolyLineTo(new[] { new Point(x + 1, top), new Point(x + 1, bottom), new Point(x, bottom) }, false, false);
        }
    }
}
