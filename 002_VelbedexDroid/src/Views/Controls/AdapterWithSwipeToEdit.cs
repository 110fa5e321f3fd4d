/*
 * List adapter that wraps each row allowed to be edited in a swipeable EditableWrapper with edit
 * and delete actions, and wires star-rating controls on the other rows. GetView builds the bound
 * row through the MvvmCross base, then asks CanEditRow, which treats every row as editable when no
 * delegate is set. Swiping a row open closes every other wrapper recorded in _editableViews. Edit
 * and delete run their commands with the item's position looked up at tap time, while a plain tap
 * hands the bound item to OnItemClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidSwipeLayout;
using MvvmCross.Binding.Droid.ResourceHelpers;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Core;

namespace Velbedex.Droid.Views.Controls
{
    public class AdapterWithSwipeToEdit : MvxAdapterWithChangedEvent, View.IOnClickListener
    {
        // One wrapper per position: a row built again replaces its old wrapper rather than
        // adding another.
        IDictionary<int, EditableWrapper> _editableViews = new Dictionary<int, EditableWrapper>();

        public delegate void ItemClickDelegate(object item);
        public ItemClickDelegate OnItemClick { get; set; }

        public AdapterWithSwipeToEdit(Context context) : base(context) { }

        protected AdapterWithSwipeToEdit(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public override View GetView(int position, View convertView, ViewGroup parent)
        { 
            var view = base.GetView(position, convertView, parent);
            // The listener goes on the inner bound view before any wrapping, so OnClick receives a
            // view that is still a data consumer.
            view.SetOnClickListener(this);

            var starBar = view.FindViewById<CustomRatingBar>(Resource.Id.bindingRatingBar);
            if (CanEditRow(position))
            {
                // The item is read before wrapping, because the wrapper itself carries no
                // DataContext.
                var item = (view as IMvxDataConsumer)?.DataContext;
                view = new EditableWrapper(Context, view);
                (view as EditableWrapper).Edit += (s, e) =>
                {
                    // GetPosition runs when the action is tapped, so the command gets the item's
                    // index in the list as it is then.
                    EditCommand?.Execute(GetPosition(item));
                };
                (view as EditableWrapper).Delete += (s, e) =>
                {
                    DeleteCommand?.Execute(GetPosition(item));
                };
                (view as EditableWrapper).EditableView.Opening += (s, e) =>
                {
                    // Opening and Opened both close the rest, so starting a swipe on one row folds
                    // any other open row.
                    CloseEditableExcept(view);
                };
                (view as EditableWrapper).EditableView.Opened += (s, e) =>
                {
                    CloseEditableExcept(view);
                };

                _editableViews[position] = view as EditableWrapper;
            }
            else if (starBar != null)
            {
                var dataConsumer = view as IMvxDataConsumer;
                // Without GetRecordIdDelegate the rating bar keeps no record id and no command.
                // Editable rows never reach this branch.
                if (dataConsumer != null && GetRecordIdDelegate != null)
                {
                    starBar.RecordId = GetRecordIdDelegate(dataConsumer.DataContext);
                    starBar.StarTapedCommand = StarTappedCommand;
                }
            }

            return view;
        }

        void CloseEditableExcept(object view)
        {
            foreach (var editableWrapper in _editableViews.Values)
            {
                // Reference comparison spares the wrapper that raised the event.
                if (editableWrapper != view)
                {
                    editableWrapper.EditableView.Close();
                }
            }
        }

        public void OnClick(View view)
        {
            var dataConsumer = (view as IMvxDataConsumer);
            if (dataConsumer != null && OnItemClick != null)
            {
                OnItemClick(dataConsumer.DataContext);
            }
        }

        public bool CanEditRow(int index)
        {
            // ElementAt walks the non-generic ItemsSource up to the index. A null delegate result
            // or a missing delegate counts as editable.
            return CanEditRowDelegate?.Invoke(ItemsSource.ElementAt(index)) ?? true;
        }

        public CanEditRowDelegate CanEditRowDelegate { get; set; }
        public GetRecordIdDelegate GetRecordIdDelegate { get; set; }

        public IMvxCommand EditCommand { get; set; }
        public IMvxCommand DeleteCommand { get; set; }
        public ICommand StarTappedCommand { get; set; }
    }
}
