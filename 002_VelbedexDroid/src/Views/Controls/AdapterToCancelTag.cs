/*
 * Recycler adapter that makes an optional Cancel button in each row run CancelTagCommand with the
 * item that row shows. All other row handling is inherited from MvxRecyclerAdapter.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Velbedex.Droid.Views.Controls
{
    class AdapterToCancelTag : MvxRecyclerAdapter
    {
        Button cancel;

        public AdapterToCancelTag() : base()
        {
        }

        public AdapterToCancelTag(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public AdapterToCancelTag(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var view = base.InflateViewForHolder(parent, viewType, bindingContext);

            // Overwritten on every inflation. Layouts without a Cancel button are returned
            // unchanged.
            cancel = view.FindViewById<Button>(Resource.Id.Cancel);
            if (cancel != null)
                cancel.Click += (sender, e) => {
                    // The item is fetched at click time, so recycled rows pass their current
                    // binding.
                    var item = bindingContext.DataContext;
                    CancelTagCommand?.Execute(item);
                };

            return view;
        }

        public IMvxCommand CancelTagCommand { get; set; }
    }
}
