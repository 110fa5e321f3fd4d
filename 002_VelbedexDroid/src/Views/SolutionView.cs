/*
 * Fragment that shows a solution with two tabs: ratings at position 0 and comments at every other
 * position. The tab bar and the add-comment view each have a sticky copy, shown while the main
 * scroll view is scrolled past the inline tabs. Selecting a tab keeps both bars in step, swaps the
 * list adapter's row template and edit rule, and replaces the adapter bindings that share one
 * clear key. Handlers for view model events post a notification for a downloaded file, select
 * tabs, show a snackbar and update the expire button. Touches are handed to three gesture
 * detectors, and the selected tab index is saved with the instance state.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Util;
using MvvmCross.Binding.BindingContext;
using System;
using System.ComponentModel;
using Velbedex.Core.Enums;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.ViewModels;
using Velbedex.Droid.Helpers;
using Velbedex.Droid.Views.Controls;
using System.Net.Http;
using System.IO;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Content;

namespace Velbedex.Droid.Views
{
    [Activity(Label = "",
              Theme = "@style/MyActionBarTheme",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]

    public class SolutionView : MvvmCross.Droid.Support.V4.MvxFragment<SolutionViewModel>, ViewTreeObserver.IOnScrollChangedListener, View.IOnTouchListener

    {
        private Android.Support.V7.App.ActionBar _actionBar;

        private LinearLayout _bottomNavigationView;
        private TabLayout _tabLayout;
        private TabLayout _stickedTabs;

        private WebView _solutionWebView;
        private ScrollView _mainScrollView;

        private AddCommentView _addCommentView;
        private AddCommentView _stickedAddCommentView;

        private ClickableItemsLinearLayout _solutionlistView;
        private AdapterWithSwipeToEdit _adapter;
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the selected tab index.
        /// </summary>
        private const string SELECTED_TAB_KEY = "SELECTED_TAB_KEY";
        private ClickableCollectionLayout _attachmentslistView;

        private GestureDetector _detectorForMainScrollView;
        private GestureDetector _detectorForRatingView;
        private GestureDetector _detectorForSolutionWebView;
        private RelativeLayout _mainRelativeLayout;

        private View _spaceView;

        private Color lightBlueColor;

        private SolutionViewModel _viewModel => base.ViewModel;

        /// <summary>
        /// Any touch on a view subscribed to this handler closes the menu through the view model's
        /// command.
        /// </summary>
        void View_Touch(object sender, View.TouchEventArgs e)
        {
            _viewModel.CloseMenuCommand.Execute();
        }

        void _viewModel_FileDownloaded(object sender, string pathToFile)
        {
            // For example "/x/report.pdf" gives ".pdf", and removing the dot leaves "pdf", the
            // bare extension form that MimeTypeMap looks up.
            var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(pathToFile).Replace(".", string.Empty));
            var intent = new Intent();
            intent.SetAction(Intent.ActionView);

            var newFilePath = new Java.IO.File(pathToFile);

            intent.SetDataAndType(Android.Net.Uri.FromFile(newFilePath),mimeType);
            // The view intent is wrapped in a chooser titled "Open file", so the user picks the
            // app that opens the file.
            intent = Intent.CreateChooser(intent, "Open file");

            var stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(Context);
            stackBuilder.AddNextIntentWithParentStack(intent);

            // The pending intent uses request code 10 with UpdateCurrent, so a later download
            // refreshes the existing pending intent instead of adding another.
            var pIntent = stackBuilder.GetPendingIntent(10, (int)PendingIntentFlags.UpdateCurrent);

            var builder = new NotificationCompat.Builder(Context).SetAutoCancel(true).SetContentIntent(pIntent).SetContentTitle("File downloaded").SetSmallIcon(
                Android.Resource.Drawable.StatSysDownloadDone).SetContentText(System.IO.Path.GetFileName(pathToFile));

            var notificationManager = (NotificationManager)Context.GetSystemService(Context.NotificationService);
            // The fixed notification id means each new download notification replaces the previous
            // one.
            notificationManager.Notify(FileDownloadedNotificationId, builder.Build());
        }

        void _viewModel_SelectedTabIndexChanged(object sender, int newValue)
        {
            // Both the inline and the sticky tab bars are set to the same index so they always
            // show the same selection.
            _tabLayout.GetTabAt(newValue).Select();
            _stickedTabs.GetTabAt(newValue).Select();
        }

        public override void OnDetach()
        {
            base.OnDetach();
            _actionBar.Hide();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Unregisters this fragment as scroll listener so OnScrollChanged no longer runs once
            // the view is destroyed.
            _mainScrollView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
        }

        void tabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // The handler detaches itself from both bars before selecting, so the programmatic
            // Select calls below do not re-enter it. It then reattaches.
            _tabLayout.TabSelected -= tabLayout_TabSelected;
            _stickedTabs.TabSelected -= tabLayout_TabSelected;

            _tabLayout.GetTabAt(e.Tab.Position).Select();
            _stickedTabs.GetTabAt(e.Tab.Position).Select();

            _tabLayout.TabSelected += tabLayout_TabSelected;
            _stickedTabs.TabSelected += tabLayout_TabSelected;

            UiHelper.HideKeyboard(Activity);

            var bindingSet = this.CreateBindingSet<SolutionView, SolutionViewModel>();

            // The view model keeps the index, which OnSaveInstanceState later writes into the
            // bundle.
            _viewModel.SelectedTabIndex = e.Tab.Position;

            if (e.Tab.Position == 0)
            {
                _addCommentView.Visibility = ViewStates.Gone;
                _stickedAddCommentView.Visibility = ViewStates.Gone;
                _adapter.ItemTemplateId = Resource.Layout.item_solution_ratingstarsholder;
                // Rating rows can never be edited or swiped.
                _adapter.CanEditRowDelegate = (object element) => false;

                // Removes the bindings made for the other tab under the same key, so the adapter
                // is never bound to two item sources at once.
                this.BindingContext.ClearBindings(_clearKey);

                // StarTappedCommand is bound with _clearKey too, so switching tabs removes it
                // instead of adding another.
                bindingSet
                    .Bind(_adapter)
                    .For(a => a.StarTappedCommand)
                    .To(vm => vm.StarsTappedCommand).WithClearBindingKey(_clearKey);

                bindingSet
                    .Bind(_adapter)
                    .For(a => a.ItemsSource)
                    .To(vm => vm.RatingCollection).WithClearBindingKey(_clearKey);

                bindingSet.Apply();

                _tabLayout.SetBackgroundResource(Resource.Drawable.solution_tabs_background_left);
                _stickedTabs.SetBackgroundResource(Resource.Drawable.solution_tabs_background_left);

                // Return so the comments setup below runs only for tabs other than 0.
                return;
            }

            _addCommentView.Visibility = ViewStates.Visible;
            _adapter.ItemTemplateId = Resource.Layout.item_solution_comment;
            // On the comments tab the view model decides for each row whether it can be edited.
            _adapter.CanEditRowDelegate = element => _viewModel.CanEditComment(element as CommentLocalModel);
            _solutionlistView.ItemClick = null;
            // The star command is not rebound on this tab, so setting it to null stops star taps
            // from reaching the rating command.
            _adapter.StarTappedCommand = null;

            this.BindingContext.ClearBindings(_clearKey);

            bindingSet
                .Bind(_adapter)
                .For(a => a.ItemsSource)
                .To(vm => vm.Comments).WithClearBindingKey(_clearKey);

            bindingSet.Apply();

            _adapter.ItemsSource = _viewModel.Comments;

            _tabLayout.SetBackgroundResource(Resource.Drawable.solution_tabs_background_right);
            _stickedTabs.SetBackgroundResource(Resource.Drawable.solution_tabs_background_right);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Last_Requested update the expire button; other property changes are
            // ignored.
            if (e.PropertyName == nameof(ViewModel.Last_Requested))
            {
                Button button = View.FindViewById<Button>(Resource.Id.expire_button);

                // The confirm form of the button needs all three conditions: a request exists, the
                // solution is the user's own, and it has expired.
                if (ViewModel.Last_Requested != null && ViewModel.IsMine && ViewModel.IsExpired)
                {
                    button.Text = LocalisationManager.GetString("solution_confirmButton_textButton");
                    button.Visibility = ViewStates.Visible;
                    Drawable checkMarkWithText = Resources.GetDrawable(Resource.Drawable.if_confirmed_symbol);
                    // Mutate gives this drawable its own state, so the color filter below does not
                    // tint other uses of the same resource.
                    checkMarkWithText.Mutate ();
                    button.SetCompoundDrawablesWithIntrinsicBounds(checkMarkWithText, null, null, null);
                    // Index 0 of the compound drawables is the left one, which is where the check
                    // mark was just placed.
                    button.GetCompoundDrawables()[0].SetColorFilter(lightBlueColor, PorterDuff.Mode.SrcAtop);

                }
                else
                {
                    button.Text = LocalisationManager.GetString("solution_requestVerification_textButton");
                    // This branch changes only the text and icons; the button keeps whatever
                    // visibility it had before.
                    button.SetCompoundDrawablesWithIntrinsicBounds(null, null, null, null);
                }
            }
        }

        private void InitLoadingAnimation(View view)
        {
            WebView loadingAnimationWebView = (WebView)view.FindViewById(Resource.Id.loading_web_view);
            // Visibility is set once from IsDataLoading when this runs; later changes to that flag
            // are not read here.
            loadingAnimationWebView.Visibility =  (ViewModel.IsDataLoading)? ViewStates.Visible : ViewStates.Gone;
            loadingAnimationWebView.SetScrollContainer(false);
            // JavaScript and DOM storage are enabled so the local HTML animation asset can run in
            // the web view.
            loadingAnimationWebView.Settings.JavaScriptEnabled = true;
            loadingAnimationWebView.Settings.DomStorageEnabled = true;
            loadingAnimationWebView.Settings.LoadsImagesAutomatically = true;
            loadingAnimationWebView.SetWebChromeClient(new WebChromeClient());
            loadingAnimationWebView.LoadUrl("file:///android_asset/loading_animation_question.html");
            loadingAnimationWebView.SetOnTouchListener(this);

        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // The || stops early, so once one detector handles an event the remaining detectors do
            // not receive it.
            return _detectorForMainScrollView.OnTouchEvent(e)
                || _detectorForSolutionWebView.OnTouchEvent(e)
                || _detectorForRatingView.OnTouchEvent(e);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutInt(SELECTED_TAB_KEY, _viewModel.SelectedTabIndex);
            base.OnSaveInstanceState(outState);
        }

        void _viewModel_ShowSnackbar(string snackText)
        {
            // The text is wrapped in a white font tag and shown for 5000 milliseconds.
            var snack = Snackbar.Make(View, Android.Text.Html.FromHtml("<font color=\"#ffffff\">"+snackText+"</font>"), 5000);
            snack.Show();
        }


        /// <summary>
        /// Shared object identity that tags the tab-specific adapter bindings, so ClearBindings
        /// removes only those bindings.
        /// </summary>
        object _clearKey = new object();
        private static readonly int FileDownloadedNotificationId = 1001;

        bool CanEditComment(object element)
        {
            // Anything that is not a CommentLocalModel reaches the view model as null.
            return _viewModel.CanEditComment(element as CommentLocalModel);
        }

        public void OnScrollChanged()
        {
            // ScrollY is compared with the inline tabs' Y inside the scroll content. For example,
            // scrolling 600 px past tabs at 480 px shows the sticky bar.
            int scrollY = _mainScrollView.ScrollY;
            float tabLayoutY = _tabLayout.GetY();
            int[] locationTabLayout = new int[2];
            _tabLayout.GetLocationOnScreen(locationTabLayout);
            if (scrollY > tabLayoutY)
            {
                _stickedTabs.Visibility = ViewStates.Visible;
                // The inline tabs become Invisible rather than Gone, so they keep their space and
                // the content below does not shift.
                _tabLayout.Visibility = ViewStates.Invisible;
                // The sticky add-comment view appears only while the comments tab is selected.
                // Scrolling back above the inline tabs hides it in every case.
                if (ViewModel.CommentsSelected)
                {
                   _stickedAddCommentView.Visibility = ViewStates.Visible;
                }
                else
                {
                   _stickedAddCommentView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                _stickedTabs.Visibility = ViewStates.Gone;
                _tabLayout.Visibility = ViewStates.Visible;
                _stickedAddCommentView.Visibility = ViewStates.Gone;
            }

        }
    }
}
