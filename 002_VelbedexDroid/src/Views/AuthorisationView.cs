/*
 * Shows a portrait-only authorisation screen with no action bar. On creation it inflates the
 * Authorisation layout and fills the title, the description and the scan button's text from
 * LocalisationManager keys.
 */
using Android.App;
using MvvmCross.Droid.Views;

using Android.OS;
using Android.Widget;
using Velbedex.Core.Managers.General;
using Android.Content.PM;
using Android.Support.V7.App;

namespace Velbedex.Droid.Views
{
    [Activity(Label = "AuthorisationView", 
              ScreenOrientation = ScreenOrientation.Portrait,
              Theme="@style/Theme.AppCompat.DayNight.NoActionBar")]
    public class AuthorisationView : MvxActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The content view must be set before the FindViewById lookups below, or they return
            // null and setting Text throws.
            SetContentView(Resource.Layout.Authorisation);

            this.FindViewById<TextView>(Resource.Id.textview_title).Text   = LocalisationManager.GetString("authorisationPage_titleLabel_text");
            string description = LocalisationManager.GetString("authorisationPage_descriptionLabel_text");
            // The general text and the Android permission appendix are joined by one space, so "X"
            // and "Y" become "X Y".
            description = description + " " + LocalisationManager.GetString("authorisationPage_descriptionLabel_android_permission_apendix");
            this.FindViewById<TextView>(Resource.Id.textview_description).Text = description;

            this.FindViewById<Button>(Resource.Id.button_scan).Text = LocalisationManager.GetString("authorisationPage_scanButton_title");
        }
    }
}
