/*
 * Works out the visible edges of the flow layout's content area, where placement starts and when
 * the next item must go on a new line. The edge methods read padding and size from the layout
 * manager, except the left edge, which reads the RecyclerView's left padding. The static
 * ShouldStartNewline checks the items-per-line limit first and then checks whether the next child
 * would cross the edge in the direction items are placed.
 */
using Android.Graphics;
using Android.Support.V7.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class LayoutHelper
    {
        private FlowLayoutManager flowLayoutManager;
        private RecyclerView recyclerView;

        public int LeftVisibleEdge()
        {
            return recyclerView.PaddingLeft;
        }

        public int RightVisibleEdge()
        {
            return flowLayoutManager.Width - flowLayoutManager.PaddingRight;
        }

        public int VisibleAreaWidth()
        {
            return RightVisibleEdge() - LeftVisibleEdge();
        }

        public int TopVisibleEdge()
        {
            return flowLayoutManager.PaddingTop;
        }


        public int BottomVisibleEdge()
        {
            return flowLayoutManager.Height - flowLayoutManager.PaddingBottom;
        }

        public static bool HasItemsPerLineLimit(FlowLayoutOptions layoutOptions)
        {
            // ItemsPerLine of zero or less means there is no limit.
            return layoutOptions.ItemsPerLine > 0;
        }

        public LayoutHelper(FlowLayoutManager flowLayoutManager, RecyclerView recyclerView)
        {
            this.flowLayoutManager = flowLayoutManager;
            this.recyclerView = recyclerView;
        }

        public static bool ShouldStartNewline(int x, int childWidth, int leftEdge, int rightEdge, LayoutContext layoutContext)
        {
            if (HasItemsPerLineLimit(layoutContext.LayoutOptions))
            {
                // With ItemsPerLine 3, once three items are counted the next one starts a new line
                // even if it would fit.
                if (layoutContext.CurrentLineItemCount == layoutContext.LayoutOptions.ItemsPerLine)
                {
                    return true;
                }
            }

            switch (layoutContext.LayoutOptions.Alignment)
            {
                case Alignment.Right:
                    // Right alignment places items leftward from x, so a new line starts when the
                    // child would pass the left edge: x 100, width 80 and left edge 40 give 20 <
                    // 40.
                    return x - childWidth < leftEdge;
                default:
                    // Left, justified and any other alignment place items rightward: x 600 plus
                    // width 80 is 680, which passes a right edge of 670 and starts a new line.
                    return x + childWidth > rightEdge;
            }
        }

        public Point LayoutStartPoint(LayoutContext layoutContext)
        {
            switch (layoutContext.LayoutOptions.Alignment)
            {
                case Alignment.Left:
                case Alignment.Justified:
                    return new Point (LeftVisibleEdge (), TopVisibleEdge ());
                case Alignment.Right:
                    // Right alignment starts at the right edge and places items toward the left.
                    return new Point (RightVisibleEdge (), TopVisibleEdge ());
                default:
                    return new Point (LeftVisibleEdge (), TopVisibleEdge ());
            }
        }

    }
}
