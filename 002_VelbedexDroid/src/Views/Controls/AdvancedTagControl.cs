/*
 * Vertical stack of horizontal rows that places item views left to right and starts a new row when
 * the next view does not fit, like a wrapping tag list. Views and widths come from the
 * GetViewForIndex and GetViewSizeForIndex delegates. When the row limit is reached, the trailing
 * view from GetLastItemView is put at the end of the last row and layout stops. The build needs
 * the control's width, so a source assigned before the first layout pass is deferred and rebuilt
 * from OnGlobalLayout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.ExtensionMethods;

namespace Velbedex.Droid.Views.Controls
{
    public class AdvancedTagControl : LinearLayout, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private IEnumerable _itemsSource;
        /// <summary>
        /// Number of item views placed by the last build; the trailing view is not counted.
        /// </summary>
        private int _visibleItemsCount;

        List<LinearLayout> Rows = new List<LinearLayout>();

        /// <summary>
        /// -1 means no row limit. In that case the trailing view is never added, since Rows.Count
        /// is at least 1 and never equals -1.
        /// </summary>
        private int _maxRowsCount = -1;
        /// <summary>
        /// True when a build stopped because Width was still zero, so OnGlobalLayout must run it
        /// again.
        /// </summary>
        private bool _sourceNotSet;

        public AdvancedTagControl(Context context) : base(context)
        {
            Init();
        }

        public AdvancedTagControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public AdvancedTagControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public AdvancedTagControl(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected AdvancedTagControl(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        private void Init()
        {
            Orientation = Orientation.Vertical;
            SetPadding(0, 0, 0, 0);

            // Registered once per instance; OnGlobalLayout removes it after the first pass with a
            // nonzero width.
            ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                _sourceNotSet = false;
                ItemSourceChanged();
            }
        }

        public int MaxRowsCount
        {
            get
            {
                return _maxRowsCount;
            }
            set
            {
                // Only stored; the new limit applies from the next ItemsSource assignment.
                _maxRowsCount = value;
            }
        }

        public int VisibleItemsCount
        {
            get
            {
                return _visibleItemsCount;
            }
        }

        private void ItemSourceChanged()
        {
            RemoveAllViews();
            Rows.Clear();

            _visibleItemsCount = 0;

            // A first row always exists, even for a deferred build, so Rows.Last() has a target.
            CreateNewRow();

            int width = Width;

            if (width == 0)
            {
                _sourceNotSet = true;
                return;
            }

            int restWidth = width;

            // Width kept free for the trailing view, 0 when no size delegate is set.
            var lastItemSize = GetLastItemSize?.Invoke() ?? 0;

            for (var i = 0; i < ItemsSource.Count(); i++)
            {
                var item = ItemsSource.ElementAt(i);
                var viewWidth = GetViewSizeForIndex(i);
                var view = GetViewForIndex(i);

                // Example with width 300, MaxRowsCount 1, trailing size 50 and items 120 wide. The
                // first two items leave restWidth 60. The third exceeds 60, so the trailing view
                // (50, not above 60) is appended without removing anything, and VisibleItemsCount
                // stays 2. Had only 40 been left, the last placed item would be removed first.
                if (Rows.Count == _maxRowsCount && (lastItemSize > restWidth || viewWidth > restWidth))
                {
                    if (lastItemSize > restWidth)
                    {
                        RemoveLastItem();
                    }
                    AddViewToLastRow(GetLastItemView(), lastItemSize);
                    break;
                }

                // The strict > 0 sends an item that would leave exactly zero space to a new row.
                // An item at least as wide as the control also starts its own row.
                if (restWidth - viewWidth > 0 && viewWidth < width)
                {
                    AddViewToLastRow(view, viewWidth);
                    _visibleItemsCount++;
                    restWidth -= viewWidth;
                }
                else
                {
                    CreateNewRowAndAddView(view, viewWidth);
                    _visibleItemsCount++;
                    // The new row's free space is the full width minus the item just placed.
                    restWidth = width - viewWidth;
                }
            }
        }

        private void RemoveLastItem()
        {
            var lastRow = Rows.Last();
            // Drops the most recently placed view so the trailing view can take its space.
            lastRow.RemoveViewAt(lastRow.ChildCount - 1);
            _visibleItemsCount--;
        }

        private LinearLayout CreateNewRow()
        {
            var linearLayout = new LinearLayout(Context);
            linearLayout.SetGravity(GravityFlags.Left);
            linearLayout.SetPadding(0, 0, 0, 0);
            linearLayout.ShowDividers = ShowDividers.None;

            var linearLayoutParams = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            AddView(linearLayout, linearLayoutParams);
            Rows.Add(linearLayout);

            return linearLayout;
        }

        private void AddViewToLastRow(View view, int width = 0)
        {
            Rows.Last().AddView(view, new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
        }

        private void CreateNewRowAndAddView(View view, int width = 0)
        {
            // Once MaxRowsCount rows exist, no further row is created and the view is not added.
            if (MaxRowsCount == -1 || Rows.Count < MaxRowsCount)
            {
                var row = CreateNewRow();
                row.AddView(view, new LinearLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
            }
        }

        public GetViewDelegate GetViewForIndex { get; set; }
        public GetViewSizeDelegate GetViewSizeForIndex { get; set; }

        public GetLastItemViewDelegate GetLastItemView { get; set; }
        public GetLastItemSizeDelegate GetLastItemSize { get; set; }

        public void OnGlobalLayout()
        {
            // Layout passes before the control has a width are ignored and the listener stays
            // registered.
            if (Width > 0)
            {
                ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
                // Rebuilds only if an earlier assignment was deferred for lack of width.
                if (_sourceNotSet)
                {
                    ItemSourceChanged();
                }
            }
        }
    }
}
