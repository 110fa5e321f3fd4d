/*
 * Recycler adapter that adds one behaviour to MvvmCross rows: a button with id Cancel, when the
 * layout has one, runs CancelExpertCommand with the row's current item. Rows without that button
 * behave like plain bound rows.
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
using Velbedex.Core.Models.General;

namespace Velbedex.Droid.Views.Controls
{
    public class AdapterToCancelExpert : MvxRecyclerAdapter
    {
        Button cancel;

        public AdapterToCancelExpert() : base()
        {
        }

        public AdapterToCancelExpert(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public AdapterToCancelExpert(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var view = base.InflateViewForHolder(parent, viewType, bindingContext);

            // Only the latest row's button stays in this field. Each row keeps its own click
            // handler through the lambda below.
            cancel = view.FindViewById<Button>(Resource.Id.Cancel);
            if (cancel != null)
                cancel.Click += (sender, e) =>
                {
                    // The captured binding context is read when tapped, so a row rebound to
                    // another item reports that item.
                    var item = bindingContext.DataContext;
                    CancelExpertCommand?.Execute(item);
                };

            return view;
        }

        public IMvxCommand CancelExpertCommand { get; set; }
    }
}
