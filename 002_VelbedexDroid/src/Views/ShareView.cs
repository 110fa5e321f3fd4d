/*
 * Fragment for the share screen; here it restores the action bar and the bottom tab bar status
 * when detached, and opens or closes the view model's autocomplete as the share name text changes.
 */
using Android.App;
using Android.OS;
using Android.Text;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using Velbedex.Core.Managers.General;
using Velbedex.Core.ViewModels;
using Velbedex.Droid.Helpers;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Views
{
    [Activity(Label = "", Theme = "@style/MyActionBarTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class ShareView : MvvmCross.Droid.Support.V4.MvxFragment<ShareViewModel>
    {
        private Android.Support.V7.App.ActionBar _actionBar;

        private ClickableItemsLinearLayout _autocompleteUsersList;
        private AdapterWithSwipeToEdit _adapter;

        private CustomMaterialEdit _shareNameEditText;

        private Button shareButton;

        private CustomMaterialEdit _messageEditText;


        public override void OnDetach()
        {
            base.OnDetach();
            // The Elevation property is only set on Lollipop or later; on older versions the
            // action bar is left untouched.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                _actionBar.Elevation = 0f;
            }
            // Passing false to the shared BottomTabBarStatusManager reports the status change for
            // the bottom tab bar when this fragment leaves.
            MvvmCross.Platform.Mvx.Resolve<BottomTabBarStatusManager>().OnStatusChanged(false);
        }

        void ShareNameEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Any text opens the autocomplete; whitespace-only or empty text closes it.
            if (!string.IsNullOrWhiteSpace(_shareNameEditText.Text))
            {
                // Inside this branch the text is not blank, so its length is above zero and this
                // sets true.
                ViewModel.IsAutocompleteOpen = _shareNameEditText.Text.Length > 0;
            }
            else
            {
                ViewModel.IsAutocompleteOpen = false;
            }
        }

    }
}
