/*
 * Runs the app's main screen: an activity that swaps fragment panels in content_frame, shows a
 * bottom tab bar, and lays a no-internet banner over the window. It registers itself in
 * CustomPresenter.dictionary under a set of view model types. Its Show, ShowModal and Close
 * methods turn view model requests into fragment transactions or a started activity. The tab bar
 * is hidden either on demand, through BottomTabBarStatusManager, or when a layout change suggests
 * the keyboard is open. The same file holds NotificationsView, a fragment that asks its view model
 * for more items when its list is scrolled to the end.
 */
using System;
using System.ComponentModel;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.Transitions;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Nex3z.Notificationbadge;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Core.Parse.StringDictionary;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using Plugin.Connectivity;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Repositories;
using Velbedex.Core.ViewModels;
using Velbedex.Droid.Helpers;
using Velbedex.Droid.Views.Controls;
using System.Threading.Tasks;

namespace Velbedex.Droid.Views
{
    [Activity(Label = "Questions", Theme = "@style/MyNoActionBarShadowTheme", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MainView : MvxAppCompatActivity<MainViewModel>, IFragmentHost
    {
        /// <summary>
        /// Set in each OnCreate from the accentColor resource, so it holds its default value until
        /// the first MainView has been created.
        /// </summary>
        public static Color AccentColor { get; private set; }

        public static Color DarkAccentColor { get; private set; }

        /// <summary>
        /// Receives the unread notification count as text through the view model's
        /// UnreadedNotificationCountChanged event.
        /// </summary>
        private NotificationBadge _badge;

        /// <summary>
        /// Tracks whether the tab bar is currently gone, so the layout handler changes the layout
        /// only on a real switch and not on every layout pass.
        /// </summary>
        private bool _tabBarHiden;

        /// <summary>
        /// Set when the notifications panel is shown; OnBackPressed clears it together with the
        /// view model's IsNotificationViewSelected flag.
        /// </summary>
        private bool _notificationsSelected;

        private LinearLayout _bottomNavigationView;

        private NoInternetView _noInternetView;

        /// <summary>
        /// Mirrors BottomTabBarStatusManager.HiddenBar; while true, the layout handler keeps the
        /// bar hidden whatever the keyboard does.
        /// </summary>
        bool _forceHideTabBar = false;

        private BottomTabBarStatusManager _bottomTabBarStatusManager;
        ViewGroup decor;

        FrameLayout mainFrame;

        View overlayView;

        /// <summary>
        /// Blocks a second ShowModal until OnActivityResult sees the ask activity's request code.
        /// </summary>
        bool _isShowingModal = false;

        public MainView()
        {
            // Both constructors run Init, so setup and the status subscription also happen when
            // the runtime builds the activity from a native handle.
            Init();
        }

        protected MainView(IntPtr ptr, Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
            Init();
        }

        private void Init()
        {
            try
            {
                // Makes sure MvvmCross setup has run before any Resolve below; an exception here
                // is caught and ignored.
                MvxAndroidSetupSingleton.EnsureSingletonAvailable(BaseContext).EnsureInitialized();
            }
            catch (Exception)
            {
                
            }
            _bottomTabBarStatusManager = MvvmCross.Platform.Mvx.Resolve<BottomTabBarStatusManager>();
            // Each change of the hidden-bar status reapplies the tab bar layout through
            // SetBottomTabBarStatus.
            _bottomTabBarStatusManager.StatusChanged += (sender, args) =>
            {
                SetBottomTabBarStatus();
            };
        }

        public MainViewModel _viewModel { get { return ViewModel; } }

        /// <summary>
        /// Request code passed to StartActivityForResult in ShowModal and matched in
        /// OnActivityResult.
        /// </summary>
        const int ASK_ACTIVITY_CODE = 12;


        /// <summary>
        /// Intent extra key under which ShowModal stores the serialized request.
        /// </summary>
        const string MVX_LAUNCH_EXTRAS_STRING = "MvxLaunchData";

        public bool Show(MvxViewModelRequest request)
        {
            // Builds the view model for the request, then picks the fragment by the view model's
            // type name; a name not listed leaves fragment null and Show returns false.
            var viewModel = MvvmCross.Platform.Mvx.Resolve<IMvxViewModelLoader>()
                            .LoadViewModel(request, null);

            MvxFragment fragment = null;
            var viewModelName = viewModel.GetType().Name;
            switch (viewModelName)
            {
                case "QuestionViewModel":
                    fragment = Activator.CreateInstance(typeof(QuestionView)) as MvxFragment;
                    break;
                case "SolutionViewModel":
                    fragment = Activator.CreateInstance(typeof(SolutionView)) as MvxFragment;
                    break;
                case "AddNewSolutionViewModel":
                    fragment = Activator.CreateInstance(typeof(AddNewSolutionView)) as MvxFragment;
                    break;
                case "RecommendExpertViewModel":
                    fragment = Activator.CreateInstance(typeof(RecommendExpertView)) as MvxFragment;
                    break;
                case "ShareViewModel":
                    fragment = Activator.CreateInstance(typeof(ShareView)) as MvxFragment;
                    break;
                case "SearchViewModel":
                    fragment = Activator.CreateInstance(typeof(SearchView)) as MvxFragment;
                    break;
                case "AddNewCommentPageViewModel":
                    fragment = Activator.CreateInstance(typeof(AddCommentPageView)) as MvxFragment;
                    break;
                case "HomeViewModel":
                    fragment = Activator.CreateInstance(typeof(HomeView)) as MvxFragment;
                    break;
            }

            if (fragment == null)
            {
                return false;
            }
                
            // The loaded view model is set on the fragment before the transaction, so the fragment
            // uses this instance and not one of its own.
            fragment.ViewModel = viewModel;

            // The request is handed to the requests repository; the returned task is not awaited
            // here.
            MvvmCross.Platform.Mvx.Resolve<IMvxViewModelRequestsRepository>().CreateOrUpdateViewModelRequestAsync(request);

            var ft = SupportFragmentManager.BeginTransaction();
            ft.Replace(Resource.Id.content_frame, fragment);
            // Each shown panel goes on the back stack, so Back returns to the previous panel.
            ft.AddToBackStack(null);
            ft.Commit();

            InvalidateOptionsMenu();

            // Refreshes the banner after every navigation, because connectivity may have changed
            // while no event was handled.
            _noInternetView.Visibility = CrossConnectivity.Current.IsConnected ? ViewStates.Gone : ViewStates.Visible;

            return true;
        }

        protected virtual string Serialize(MvxViewModelRequest toSerialise)
        {
            // Turns the request into text so it can travel as a string extra in the intent.
            var serialiser = new MvxViewModelRequestCustomTextSerializer();
            return serialiser.SerializeObject(toSerialise);
        }

        public void ShowModal(MvxViewModelRequest request)
        {
            if (_isShowingModal)
            {
                return;
            }
            _isShowingModal = true;
            // The request is shown in a separate AskQuestionView activity rather than as a
            // fragment; the serialized request goes with it.
            var intent = new Intent();
            intent.SetAction(Intent.ActionView);
            intent.SetClass(ApplicationContext, typeof(AskQuestionView));

            intent.PutExtra(MVX_LAUNCH_EXTRAS_STRING, Serialize(request));
            StartActivityForResult(intent, ASK_ACTIVITY_CODE);
        }

        public void Close(IMvxViewModel viewModel)
        {
            // Closing a view model is the same as pressing Back, whichever view model is passed.
            OnBackPressed();
            _noInternetView.Visibility = CrossConnectivity.Current.IsConnected ? ViewStates.Gone : ViewStates.Visible;
        }

        public int GetStatusBarHeight()
        {
            var result = 0;
            // Looks up the platform's status_bar_height dimension; if the id is not found the
            // method returns 0.
            var resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                result = Resources.GetDimensionPixelSize(resourceId);
            }
            return result;
        }

        void SetBottomTabBarStatus()
        {
            // The new params are built from the current ones; the Above rule is set again on the
            // new object before it is applied.
            var lp = new RelativeLayout.LayoutParams(mainFrame.LayoutParameters);
           
            if (_bottomTabBarStatusManager.HiddenBar)
            {
                _forceHideTabBar = true;
                lp.BottomMargin = 0;
                // With the bar hidden the bottom margin is 0, so the content ends exactly above
                // the bar's place.
                lp.AddRule(LayoutRules.Above, Resource.Id.bottomNavigationView);
                mainFrame.LayoutParameters = lp;
                _bottomNavigationView.Visibility = ViewStates.Gone;
                _tabBarHiden = true;
            }
            else
            {
                _forceHideTabBar = false;
                // A negative margin pulls content 15 dp down under the bar; for example at density
                // 2.0 this is -30 px, so content overlaps the bar by 30 px.
                lp.BottomMargin = (int)(-15 * Resources.DisplayMetrics.Density);
                lp.AddRule(LayoutRules.Above, Resource.Id.bottomNavigationView);
                mainFrame.LayoutParameters = lp;
                _bottomNavigationView.Visibility = ViewStates.Visible;
                _tabBarHiden = false;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is set before base.OnCreate so it applies to the views created from here
            // on.
            SetTheme(Resource.Style.MyNoActionBarShadowTheme);
            base.OnCreate(bundle);

            AccentColor = Resources.GetColor(Resource.Color.accentColor);
            DarkAccentColor = Resources.GetColor(Resource.Color.darkAccentColor);

            // Status bar colour can only be set from Lollipop on; on older systems the default bar
            // stays.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
            {
                Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                Window.SetStatusBarColor(Color.White);
            }

            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
            // The banner is built in code and only added to the window after SetContentView; its
            // close button hides it until the next connectivity refresh.
            _noInternetView = new NoInternetView(ApplicationContext);
            var closeButton = _noInternetView.FindViewById<ImageButton>(Resource.Id.btnCloseNoInternet);
            closeButton.Click += CloseButton_Click;
            _noInternetView.Visibility = CrossConnectivity.Current.IsConnected ? ViewStates.Gone : ViewStates.Visible;

            // Registers this activity as host for each listed view model type;
            // AskQuestionViewModel is listed here but has no case in Show.
            CustomPresenter.dictionary[typeof(QuestionViewModel)] = this;
            CustomPresenter.dictionary[typeof(SolutionViewModel)] = this;
            CustomPresenter.dictionary[typeof(RecommendExpertViewModel)] = this;
            CustomPresenter.dictionary[typeof(ShareViewModel)] = this;
            CustomPresenter.dictionary[typeof(AddNewSolutionViewModel)] = this;
            CustomPresenter.dictionary[typeof(SearchViewModel)] = this;
            CustomPresenter.dictionary[typeof(AddNewCommentPageViewModel)] = this;
            CustomPresenter.dictionary[typeof(AskQuestionViewModel)] = this;
            CustomPresenter.dictionary[typeof(HomeViewModel)] = this;
            SetContentView(Resource.Layout.MainViewLayout);
            var rootView = FindViewById<RelativeLayout>(Resource.Id.root_view);
            mainFrame = rootView.FindViewById<FrameLayout>(Resource.Id.content_frame);
            decor = (ViewGroup)Window.DecorView;

            // Adding the banner to the decor view puts it above the whole content, status bar area
            // included, which is why it is padded by the status bar height below.
            decor.AddView(_noInternetView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
            var statusBarHeight = GetStatusBarHeight();
            _noInternetView.SetPadding(0, statusBarHeight, 0, 0);
            _bottomNavigationView = FindViewById<LinearLayout>(Resource.Id.bottomNavigationView);

            // Handles every layout change of the root view; with WindowSoftInputMode AdjustResize
            // the root shrinks when the keyboard opens, and this handler reads that shrink.
            rootView.LayoutChange += async (sender, args) =>
            {
                // A forced hide wins over keyboard detection and returns early, so the bar cannot
                // reappear while the manager keeps it hidden.
                if (_forceHideTabBar)
                {
                    if (!_tabBarHiden)
                    {
                        var lp = new RelativeLayout.LayoutParams(mainFrame.LayoutParameters);
                        lp.BottomMargin = 0;
                        lp.AddRule(LayoutRules.Above, Resource.Id.bottomNavigationView);
                        mainFrame.LayoutParameters = lp;
                        _bottomNavigationView.Visibility = ViewStates.Gone;
                        _tabBarHiden = true;
                    }
                    return;
                }
                // A height difference above 250 dp counts as an open keyboard; for example at
                // density 3.0 the limit is 750 px, so a 2400 px window with a 1500 px root hides
                // the bar.
                if (rootView.RootView.Height - rootView.Height > 250 * Resources.DisplayMetrics.Density)
                {
                    if (!_tabBarHiden)
                    {
                        var autoTransition = new AutoTransition();
                        // A 10 ms transition, begun on the bar after its change, makes the hide
                        // near instant.
                        autoTransition.SetDuration(10);

                        _bottomNavigationView.Visibility = ViewStates.Gone;
                        _tabBarHiden = true;
                        var lp = new RelativeLayout.LayoutParams(mainFrame.LayoutParameters);
                        lp.BottomMargin = 0;
                        lp.AddRule(LayoutRules.Above, Resource.Id.bottomNavigationView);
                        mainFrame.LayoutParameters = lp;
                        TransitionManager.BeginDelayedTransition(_bottomNavigationView, autoTransition);
                    }
                }
                else
                {
                    if (_tabBarHiden)
                    {
                        // Showing the bar again is put off by 50 ms; the handler is async, so
                        // later layout passes may run during this wait.
                        await Task.Delay(50);
                        _bottomNavigationView.Visibility = ViewStates.Visible;
                        var lp = new RelativeLayout.LayoutParams(mainFrame.LayoutParameters);
                        // Restores the same -15 dp overlap that SetBottomTabBarStatus uses for a
                        // visible bar.
                        lp.BottomMargin = (int)(-15 * Resources.DisplayMetrics.Density);
                        lp.AddRule(LayoutRules.Above, Resource.Id.bottomNavigationView);
                        mainFrame.LayoutParameters = lp;
                        _tabBarHiden = false;
                    }
                }
            };

            // The overlay is hidden in OnActivityResult when the ask activity returns.
            overlayView = FindViewById<View>(Resource.Id.viewOverlay);

            FindViewById<TextView>(Resource.Id.textQuestions).Text = LocalisationManager.GetString("tabBar_questionsTab_title");
            FindViewById<TextView>(Resource.Id.textNotifications).Text = LocalisationManager.GetString("tabBar_notificationsTab_title");
            FindViewById<TextView>(Resource.Id.textAsk).Text = LocalisationManager.GetString("tabBar_askTab_title");
            FindViewById<TextView>(Resource.Id.textHome).Text = LocalisationManager.GetString("tabBar_homeTab_title");

            var questionTab = FindViewById<LinearLayout>(Resource.Id.questionsTab);
            var notificationsTab = FindViewById<LinearLayout>(Resource.Id.notificationsTab);
            var askTab = FindViewById<ViewGroup>(Resource.Id.askTab);
            var homeTab = FindViewById<LinearLayout>(Resource.Id.homeTab);

            // Tab indices: 0 is questions, 1 is home and 2 is notifications; the ask tab does not
            // change the panel but runs the view model's ShowAskView command.
            questionTab.Click += (sender, args) => NavigationItemSelected(0);

            askTab.Click += (sender, args) => ViewModel.ShowAskView.Execute();

            notificationsTab.Click += (sender, args) => NavigationItemSelected(2);

            homeTab.Click += (sender, args) => NavigationItemSelected(1);

            SupportActionBar.SetShowHideAnimationEnabled(false);
            SupportActionBar.Hide();

            _badge = FindViewById<NotificationBadge>(Resource.Id.notificationsNotificationBadge);
            // Scales the 10-unit badge text by the display's scaled density; for example a scaled
            // density of 2.0 gives a size of 20.
            _badge.SetTextSize(10 * GetScaledDensity());

            // The event supplies the count as a string, which is passed straight to the badge.
            _viewModel.UnreadedNotificationCountChanged += (sender, s) =>
            {
                _badge.SetText(s);
            };

            // The first panel is added whenever content_frame holds none, as on a fresh start or
            // after recreation. It is not put on the back stack, so pressing back from it closes
            // the activity.
            if (SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) == null)
            {
                // App.NeedOpenNotification decides whether the start panel is notifications or
                // home; the flag is only read here.
                if (Velbedex.Core.App.NeedOpenNotification)
                {
                    var notificationsFragment = Activator.CreateInstance(typeof(NotificationsView)) as MvxFragment;
                    notificationsFragment.ViewModel = _viewModel.NotificationsViewModel;
                    var ft1 = SupportFragmentManager.BeginTransaction();
                    ft1.Replace(Resource.Id.content_frame, notificationsFragment);
                    ft1.Commit();
                    _notificationsSelected = true;
                }
                else
                {
                    var homeFragment = Activator.CreateInstance(typeof(HomeView)) as MvxFragment;
                    homeFragment.ViewModel = _viewModel.HomeViewModel;
                    var ft = SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.content_frame, homeFragment);
                    ft.Commit();
                    _notificationsSelected = false;
                }
            }

            const int dialogStyleId = Resource.Style.CliffordDeluxeDialogTheme;

            // Every Acr.UserDialogs dialog kind used here takes the same Android style by default.
            AlertConfig.DefaultAndroidStyleId = dialogStyleId;
            PromptConfig.DefaultAndroidStyleId = dialogStyleId;
            ConfirmConfig.DefaultAndroidStyleId = dialogStyleId;
            ActionSheetConfig.DefaultAndroidStyleId = dialogStyleId;
            DatePromptConfig.DefaultAndroidStyleId = dialogStyleId;
            TimePromptConfig.DefaultAndroidStyleId = dialogStyleId;
            LoginConfig.DefaultAndroidStyleId = dialogStyleId;
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // Only hides the banner; the next connectivity event or navigation shows it again if
            // the device is still offline.
            _noInternetView.Visibility = ViewStates.Gone;
        }

        private float GetScaledDensity()
        {
            var metrics = new DisplayMetrics();
            // Reads the display metrics fresh on each call instead of using
            // Resources.DisplayMetrics.
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            return metrics.ScaledDensity;
        }

        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Shows the banner when offline and hides it when online.
            _noInternetView.Visibility = CrossConnectivity.Current.IsConnected ? ViewStates.Gone : ViewStates.Visible;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The Home id is the action bar's up button, so it acts like Back.
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;

                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            
            base.OnActivityResult(requestCode, resultCode, data);
            // Any result from the ask activity, whether success or cancel, hides the overlay and
            // allows the next modal.
            if(requestCode == ASK_ACTIVITY_CODE)
            {
                overlayView.Visibility = ViewStates.Gone;
                _isShowingModal = false;
            }
        }

        /// <summary>
        /// base.OnSaveInstanceState is never called, so fragment state is not saved. On recreation
        /// content_frame is therefore empty, and OnCreate adds the initial panel again.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
           
        }
        /// <summary>
        /// Each call adds a new fragment to the back stack, even if that tab is already shown, so
        /// repeated taps stack several panels of the same kind.
        /// </summary>
        public void NavigationItemSelected(int tabIndex)
        {
            if (tabIndex == 0)
            {
                var questionsFragment = Activator.CreateInstance(typeof(QuestionsView)) as MvxFragment;
                // The fragments reuse the child view models held by MainViewModel, so a tab's data
                // lives on when its fragment is replaced.
                questionsFragment.ViewModel = _viewModel.QuestionsViewModel;
                var ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.content_frame, questionsFragment);
                ft.AddToBackStack(null);
                ft.Commit();
                _viewModel.IsNotificationViewSelected = false;
                _notificationsSelected = false;
                Title = "Questions";
                SupportActionBar.Hide();
            }

            if (tabIndex == 2)
            {
                var notificationsFragment = Activator.CreateInstance(typeof(NotificationsView)) as MvxFragment;
                notificationsFragment.ViewModel = _viewModel.NotificationsViewModel;
                var ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.content_frame, notificationsFragment);
                ft.AddToBackStack(null);
                ft.Commit();
				_viewModel.IsNotificationViewSelected = true;
                _notificationsSelected = true;
                Title = "Notifications";
            }

            if (tabIndex == 1)
            {
                var homeFragment = Activator.CreateInstance(typeof(HomeView)) as MvxFragment;
                homeFragment.ViewModel = _viewModel.HomeViewModel;
                var ft = SupportFragmentManager.BeginTransaction();
                ft.Replace(Resource.Id.content_frame, homeFragment);
                ft.AddToBackStack(null);
                ft.Commit();
                _viewModel.IsNotificationViewSelected = false;
                _notificationsSelected = false;
                Title = "Ask";
                SupportActionBar.Hide();
            }

            // Refreshes the banner after switching tabs.
            _noInternetView.Visibility = CrossConnectivity.Current.IsConnected ? ViewStates.Gone : ViewStates.Visible;
        }

        public override void OnBackPressed()
        {
            // The keyboard is hidden first so the back step does not leave it open over the
            // previous panel.
            UiHelper.HideKeyboard(this);
            _noInternetView.Visibility = CrossConnectivity.Current.IsConnected ? ViewStates.Gone : ViewStates.Visible;
            if (_notificationsSelected) 
            { 
                _notificationsSelected = false;
                _viewModel.IsNotificationViewSelected = false;
            }

            var currentFragment = SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) as MvxFragment;
            // A fragment implementing IHandleBack gets the first chance; if BackPressed returns
            // true, the stack is left untouched.
            if(currentFragment is IHandleBack && (currentFragment as IHandleBack).BackPressed())
            {
                return;
            }

            // The leaving view model is captured before base.OnBackPressed, since after the pop
            // content_frame holds the previous fragment.
            var currentViewModel = currentFragment?.ViewModel as INavigateBack;

            // Pops the back stack; when the stack is empty the activity is finished instead.
            base.OnBackPressed();

            var backFragment = SupportFragmentManager.FindFragmentById(Resource.Id.content_frame) as MvxFragment;

            (backFragment?.ViewModel as INavigateBack)?.NavigateBack(currentViewModel?.BackParameter, false);
        }
    }

    /// <summary>
    /// A fragment that lists notifications and requests more when the list nears its end.
    /// </summary>
    [Activity(Label = "NotificationsView", Theme = "@style/MyNoActionBarShadowTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificationsView : MvxFragment<NotificationsViewModel>, View.IOnTouchListener
    {

        private NotificationsViewModel _viewModel => ViewModel;

        LoadingAnimationView _loadingMoreAnimation;

        Android.Support.V7.App.ActionBar _actionBar;

        /// <summary>
        /// Item count at which the last load-more request was made; it keeps one list length from
        /// triggering more than one request.
        /// </summary>
        int loadingCount = 0;

        public NotificationsView()
        {
            // RetainInstance keeps this fragment instance, and its loadingCount, across
            // configuration changes.
            RetainInstance = true;
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A refresh starts the list over, so the counter is reset to let the next end-of-list
            // scroll load again.
            if (e.PropertyName == nameof(_viewModel.IsRefreshing) && _viewModel.IsRefreshing)
            {
                loadingCount = 0;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            _actionBar.Hide();
        }

        void List_Scroll(object sender, AbsListView.ScrollEventArgs e)
        {
            var list = sender as MvvmCross.Binding.Droid.Views.MvxListView;

            // Only a list that has grown since the last request can trigger a new one.
            if (e.TotalItemCount > loadingCount)
            {
                //load more
                if (e.FirstVisibleItem > e.TotalItemCount - e.VisibleItemCount - 1)
                {
                    loadingCount = e.TotalItemCount;
                    ViewModel.LoadMoreCommand.Execute();
                }
            }

            // The padding follows the last child's bottom edge relative to the list's height.
            var lastItem = list.GetChildAt(list.ChildCount - 1);

            // For example a last child at Y 900 with height 120 in a 1000 px list gives a top
            // padding of 20 px; with no children the padding is 0.
            float? position = lastItem?.GetY() + lastItem?.Height;
            float? total = position - list.Height;

            _loadingMoreAnimation.SetPadding(0, (int)total.GetValueOrDefault(0), 0, 0);
        }

        void InitLoadingAnimation(View view)
        {
            // The animation is a web view that plays a bundled HTML asset, which needs JavaScript
            // and DOM storage enabled.
            var webView = (Android.Webkit.WebView)view.FindViewById(Resource.Id.loadingMoreAnimation);

            webView.SetScrollContainer(false);

            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.LoadsImagesAutomatically = true;

            webView.SetWebChromeClient(new Android.Webkit.WebChromeClient());
            webView.LoadUrl("file:///android_asset/loading_animation_notifications.html");

            // This fragment is the touch listener, so OnTouch below decides which touches the web
            // view gets.
            webView.SetOnTouchListener(this);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Consumes only move events, so the animation cannot be dragged or scrolled while taps
            // and other events pass on.
            return e.Action == MotionEventActions.Move;
        }
    }
}
