/*
 * Smooth scroller that aims at a target position using the offset FlowLayoutManager reports from
 * the first child to that item. ComputeScrollVectorForPosition relies on the manager and recycler
 * passed to the three-argument constructor.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class MyLinearSmoothScroller : LinearSmoothScroller
    {
        public MyLinearSmoothScroller(Context context) : base(context)
        {
        }
        private FlowLayoutManager _manager;
        private RecyclerView.Recycler _recyclerRef;

        public MyLinearSmoothScroller(Context context, FlowLayoutManager manager, RecyclerView.Recycler recyclerRef) : base(context)
        {
            _manager = manager;
            _recyclerRef = recyclerRef;
        }

        public override PointF ComputeScrollVectorForPosition(int targetPosition)
        {
            // X is 0, so the scroll is purely vertical, and the sign of the offset sets its
            // direction.
            return new PointF(0, _manager.GetOffsetOfItemToFirstChild(targetPosition, _recyclerRef));
        }
    }
}
