/*
 * Fragment for recommending an expert by name. Typing non-blank text opens the view model's
 * autocomplete and blank text closes it, and when the view model reports a selected user the caret
 * moves to the end of the name field. On detach it unsubscribes from that event, resets the action
 * bar elevation on Lollipop and later, and reports a false status to the shared bottom tab bar
 * manager.
 */
using System;

using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Velbedex.Core;
using Velbedex.Core.Models;
using Velbedex.Core.Instrumentation;

using Velbedex.UserControls.TagView;
using Velbedex.Core.Data.Communication;
using Velbedex.Core.ViewModels;
using Velbedex.Core.Interfaces;
using Velbedex.Core.Messages;

using Velbedex.Droid.Views.Controls;
using Velbedex.Droid.Views.Drawables;

using Android.Text;
using Android.Content;
using Acr.UserDialogs;
using Android.Support.V7.Widget;
using Velbedex.Droid.Helpers;
using MvvmCross.Platform;

namespace Velbedex.Droid.Views
{
	[Android.App.Activity(Label = "", Theme = "@style/MyActionBarTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class RecommendExpertView : MvvmCross.Droid.Support.V4.MvxFragment<RecommendExpertViewModel>
	{
		ActionBar _actionBar;

		ClickableItemsLinearLayout _autocompleteUsersList;
		AdapterWithSwipeToEdit _adapter;
		CustomMaterialEdit _recommendNameEditText;

		Button recommendButton;

		private void ViewModel_UserIsSelected(object sender, EventArgs e)
		{
			_recommendNameEditText.CaretToEnd();
		}

		public override void OnDetach()
		{
			base.OnDetach();
				
			ViewModel.UserIsSelected -= ViewModel_UserIsSelected;
			// The action bar's Elevation exists only from API 21, hence the version check.
			if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				_actionBar.Elevation = 0;
			}
			Mvx.Resolve<BottomTabBarStatusManager>().OnStatusChanged(false);
		}

		private void RecommendNameEditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{ 
			// Whitespace-only or empty text closes the autocomplete; any other text opens it.
			if (!string.IsNullOrWhiteSpace(_recommendNameEditText.Text))
			{
				ViewModel.IsAutocompleteOpen = _recommendNameEditText.Text.Length > 0;
			}
			else
			{
				ViewModel.IsAutocompleteOpen = false;
			}
		}
	}
}
