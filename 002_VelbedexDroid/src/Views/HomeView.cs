/*
 * A fragment bound to HomeViewModel inflates the HomeView layout through MvvmCross binding and
 * sets its button to localised upper-case text. It also restyles views that belong to the hosting
 * activity rather than to this fragment's layout. The title, story, form and upload items are
 * tinted secondary grey, while the options icon and the join text take the primary dark colour. On
 * Lollipop and later it also sets the window's status bar colour.
 */
using System;
using Android.App;
using Velbedex.Core.ViewModels;
using MvvmCross.Binding.Droid.BindingContext;
using Com.OneSignal;
using Android.OS;
using Com.OneSignal.Abstractions;
using Velbedex.Core.Managers.General;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Velbedex.Core.Models;
using MvvmCross.Platform.WeakSubscription;
using Android.Views;
using System.Timers;
using Android.Support.V4.View;
using MvvmCross.Platform;
using Android.Support.Design.Widget;
using MvvmCross.Platform.Platform;
using Plugin.Connectivity;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat.Widget;
using Android.Media;
using Android.Views.Animations;
using Android.Support.V7.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Support.V7.App;

namespace Velbedex.Droid.Views
{
    public class HomeView : MvxFragment<HomeViewModel>
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The null root leaves the inflated view unattached, and returning it lets the
            // fragment host attach it.
            Android.Views.View view = this.BindingInflate(Resource.Layout.HomeView, null);

            // These lookups go through Activity, so the activity's layout must already contain
            // these ids when this runs; a missing one yields null and the colour calls below
            // throw.
            TextView home_title = Activity.FindViewById<TextView>(Resource.Id.textview_title);
            TextView home_subtitle = Activity.FindViewById<TextView>(Resource.Id.textview_story);
            MvxAppCompatImageView home_picture_form = Activity.FindViewById<MvxAppCompatImageView>(Resource.Id.imageview_form);
            MvxAppCompatImageView home_picture_upload = Activity.FindViewById<MvxAppCompatImageView>(Resource.Id.imageview_upload);
            MvxAppCompatImageView home_picture_frame = Activity.FindViewById<MvxAppCompatImageView>(Resource.Id.imageview_options_shape);
            TextView home_upload = Activity.FindViewById<TextView>(Resource.Id.textview_upload);
            MvxAppCompatImageView home_picture_join = Activity.FindViewById<MvxAppCompatImageView>(Resource.Id.imageview_options);
            TextView home_join = Activity.FindViewById<TextView>(Resource.Id.textview_join);
            Android.Graphics.Color colorImportant = Resources.GetColor(Resource.Color.colorPrimaryDark);
            Android.Graphics.Color secondaryGray = Resources.GetColor(Resource.Color.colorSecondaryGrey);
            Android.Graphics.Color whiteSmoke = Resources.GetColor(Resource.Color.colorMain);

            home_title.SetTextColor(secondaryGray);
            home_subtitle.SetTextColor(secondaryGray);
            home_picture_form.SetColorFilter(secondaryGray);
            home_picture_upload.SetColorFilter(secondaryGray);
            home_upload.SetTextColor(secondaryGray);
            home_picture_join.SetColorFilter(colorImportant);
            home_join.SetTextColor(colorImportant);

            // Unlike the lookups above, the button comes from this fragment's own inflated view.
            Button button = view.FindViewById<Button>(Resource.Id.button_) ;
            // ToUpper follows the current culture, so the casing can differ by locale.
            button.Text = LocalisationManager.GetString("home_askAnything").ToUpper(); 

            //Status bar
            if(Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                Activity.Window.SetStatusBarColor(Resources.GetColor(Resource.Color.colorHomeStatusBar));
            // SetStatusBarColor exists only from Lollipop onward, which is why the version check
            // above is needed; older devices keep their default status bar.
            return view;
        }
    }
}
