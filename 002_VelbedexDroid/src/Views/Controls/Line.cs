/*
 * Mutable record of one row in the flow layout: item count, total width, tallest height and the
 * index of the tallest item, with -1 meaning no item yet. Equality and hashing compare all four
 * fields.
 */
namespace Velbedex.Droid.Views.Controls
{
    public class Line
    {
        public int ItemCount;
        public int TotalWidth;
        public int MaxHeight;
        public int MaxHeightIndex;

        public Line()
        {
            ItemCount = 0;
            TotalWidth = 0;
            MaxHeight = 0;
            MaxHeightIndex = -1;
        }

        /// <summary>
        /// One shared instance for every caller, not a copy; use Clone to get a line that can be
        /// changed.
        /// </summary>
        public static Line EMPTY_LINE = new Line();

        public Line Clone()
        {
            Line line = new Line();
            line.ItemCount = ItemCount;
            line.TotalWidth = TotalWidth;
            line.MaxHeight = MaxHeight;
            line.MaxHeightIndex = MaxHeightIndex;
            return line;
        }

        /// <summary>
        /// Two lines are equal when all four fields match; the exact type check makes a subclass
        /// instance unequal to a plain Line.
        /// </summary>
        public override bool Equals(object o)
        {
            if (this == o)
            {
                return true;
            }
            if (o == null || GetType() != o.GetType())
            {
                return false;
            }

            Line line = (Line)o;
            if (ItemCount != line.ItemCount)
            {
                return false;
            }
            if (TotalWidth != line.TotalWidth)
            {
                return false;
            }
            if (MaxHeight != line.MaxHeight)
            {
                return false;
            }
            return MaxHeightIndex == line.MaxHeightIndex;
        }

        public override int GetHashCode()
        {
            // Combines the fields with multiplier 31 in the same order as Equals, so equal lines
            // hash the same. For example, 2 items, width 100, height 40 and index 1 give
            // ((2*31+100)*31+40)*31+1 = 156923.
            int result = ItemCount;
            result = 31 * result + TotalWidth;
            result = 31 * result + MaxHeight;
            result = 31 * result + MaxHeightIndex;
            return result;
        }

        public override string ToString()
        {
            return "Line{" +
                "itemCount=" + ItemCount +
                ", totalWidth=" + TotalWidth +
                ", maxHeight=" + MaxHeight +
                ", maxHeightIndex=" + MaxHeightIndex +
                '}';
        }
    }
}
