/*
 * Global layout listener that runs once. On the first layout pass after it is registered on a
 * view's tree observer, it unregisters itself and stores the layout helper's visible area width in
 * the cache helper as the content area width.
 */
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class OnGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private View _view;
        private CacheHelper _cacheHelper;
        private LayoutHelper _layoutHelper;

        public OnGlobalLayoutListener(View view, CacheHelper cacheHelper, LayoutHelper layoutHelper)
        {
            _view = view;
            _cacheHelper = cacheHelper;
            _layoutHelper = layoutHelper;
        }

        public void OnGlobalLayout()
        {
            // It removes itself first, so later layout passes do not update the width again.
            _view.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            _cacheHelper.ContentAreaWidth = _layoutHelper.VisibleAreaWidth();
        }
    }
}
