/*
 * Recycler adapter whose row layouts may contain a button with id Cancel. Tapping that button
 * passes the row's bound item to CancelAttachmentCommand. MvxRecyclerAdapter still creates and
 * binds the rows, and the command is assigned from outside.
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
    class AdapterToCancelAttachment : MvxRecyclerAdapter
    {
        /// <summary>
        /// Holds the button of the most recently inflated row, so each inflation overwrites it.
        /// Taps are handled by the per-row lambda, not through this field.
        /// </summary>
        Button cancel;

        public AdapterToCancelAttachment() : base()
        {
        }

        public AdapterToCancelAttachment(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public AdapterToCancelAttachment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var view = base.InflateViewForHolder(parent, viewType, bindingContext);

            cancel = view.FindViewById<Button>(Resource.Id.Cancel);
            if (cancel != null)
                cancel.Click += (sender, e) =>
                {
                    // DataContext is read at tap time, not at inflation, so a recycled holder
                    // sends the item it is bound to at that moment.
                    var item = bindingContext.DataContext;
                    // A null command makes the tap do nothing.
                    CancelAttachmentCommand?.Execute(item);
                };

            return view;
        }

        public IMvxCommand CancelAttachmentCommand { get; set; }
    }
}
