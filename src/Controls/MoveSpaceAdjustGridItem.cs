/*
 * A radio button that holds width limits, sizes, a start offset and an extend flag as plain
 * properties, with no logic of its own.
 */
using System.Windows.Controls;

namespace WindowsPartitionManager.Controls
{
    public class MoveSpaceAdjustGridItem : RadioButton
    {
        public double ItemWidth { get; set; }

        public double ItemMinWidth { get; set; }

        public double ItemMaxWidth { get; set; }

        public double ItemMinSize { get; set; }

        public double ItemTotalSize { get; set; }

        public long ItemStartOffset { get; set; }

        public bool IsCanExtend { get; set; }
    }
}
