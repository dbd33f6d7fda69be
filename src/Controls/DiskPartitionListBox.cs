/*
 * Lays out a list box's partition items in a template grid named PART_root, five items per row,
 * with narrow separator columns between them. The layout is rebuilt when the control loads and
 * again whenever the item collection changes. Both paths look up the grid and pass it to one reset
 * routine, which rewrites the grid's columns and rows and gives each child its cell. If the grid
 * is not found, nothing is laid out.
 */
using System.Windows;
using System.Windows.Controls;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Controls
{
    /// <summary>
    /// The template must supply a Grid named PART_root, since this is the grid found and
    /// rearranged.
    /// </summary>
    [TemplatePart(Name = "PART_root", Type = typeof(Grid))]
    internal class DiskPartitionListBox : ListBox
    {
        /// <summary>
        /// Minimum width of each partition column, defaulting to 110; separator columns keep a
        /// fixed minimum of 10.
        /// </summary>
        public static readonly DependencyProperty ItemPartitionMinWidthProperty = DependencyProperty.Register(
            "ItemPartitionMinWidth", typeof(double), typeof(DiskPartitionListBox), new PropertyMetadata(110D));

        public double ItemPartitionMinWidth
        {
            get => (double) GetValue(ItemPartitionMinWidthProperty);
            set => SetValue(ItemPartitionMinWidthProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Loaded += OnSpaceListBoxLoaded;
        }

        private void OnSpaceListBoxLoaded(object sender, RoutedEventArgs e)
        {
            var parentGrids = this.FindVisualTree<Grid>("PART_root");

            if (parentGrids == null)
            {
                return;
            }
            OnResetItemsSource(parentGrids);
        }

        /// <summary>
        /// The grid is laid out before the base handler runs, and the finally block still calls the
        /// base handler when the grid is missing or the layout throws.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                var parentGrids = this.FindVisualTree<Grid>("PART_root");

                if (parentGrids == null)
                {
                    return;
                }
                OnResetItemsSource(parentGrids);
            }
            finally
            {
                base.OnItemsChanged(e);
            }
        }

        /// <summary>
        /// Nine columns are rebuilt: even indices 0, 2, 4, 6 and 8 hold partitions at 15* width,
        /// and odd indices are 2* separators, so five partitions fit per row.
        /// </summary>
        private void OnResetItemsSource(Grid grid)
        {
            // Five or fewer children fit in one row, so only the columns are rebuilt.
            if (grid.Children.Count <= 5)
            {
                grid.ColumnDefinitions.Clear();
                for (var i = 0; i < 9; i++)
                {
                    if (i % 2 != 0)
                    {
                        //红色分割区域 
                        grid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            MinWidth = 10,
                            Width = new GridLength(2, GridUnitType.Star)
                        });
                    }
                    else
                    {
                        //实际分区 
                        grid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            MinWidth = ItemPartitionMinWidth,
                            Width = new GridLength(15, GridUnitType.Star)
                        });
                    }
                }
            }
            else
            {
                grid.ColumnDefinitions.Clear();
                // Rows are cleared as well, so a smaller item count leaves no stale rows.
                grid.RowDefinitions.Clear();
                for (var i = 0; i < 9 ; i++)
                {
                    if (i % 2 != 0)
                    {
                        //红色分割区域 
                        grid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            MinWidth = 10,
                            Width = new GridLength(2, GridUnitType.Star)
                        });
                    }
                    else
                    {
                        //实际分区 
                        grid.ColumnDefinitions.Add(new ColumnDefinition
                        {
                            MinWidth = ItemPartitionMinWidth,
                            Width = new GridLength(15, GridUnitType.Star)
                        });
                    }
                }

                // The row count is the child count divided by five, rounded up: 12 children give 2
                // full rows plus 1 for the remaining 2, so 3 rows.
                var totalRow = grid.Children.Count / 5 +
                               (grid.Children.Count % 5 > 0 ? 1 : 0);

                if (totalRow > 1)
                {
                    for (int i = 0; i < totalRow; i++)
                    {
                        grid.RowDefinitions.Add(new RowDefinition
                        {
                            Height = new GridLength(1, GridUnitType.Star)
                        });
                    }
                }
            }

            for (var i = grid.Children.Count - 1; i >= 0; i--)
            {
                var currentMapItem = grid.Children[i] as FrameworkElement;
                var itemContext = currentMapItem.DataContext;
                if (grid.Children.Count <= 5)
                {
                    // In a single row, child i takes partition column i*2, so children 0 to 4 fill
                    // columns 0, 2, 4, 6 and 8.
                    Grid.SetColumn(grid.Children[i], i * 2);
                }
                else
                {
                    // Child i goes to row i/5 and to partition column (i%5)*2, which skips the
                    // separators; child 7 lands in row 1, column 4.
                    var totalRow = i / 5;
                    Grid.SetColumn(grid.Children[i], (i % 5) * 2);
                    Grid.SetRow(grid.Children[i], totalRow);
                }
            }
        }
    }
}
