/*
 * Shows one question as a fragment: a header, a body web view, attachments, and one list that
 * switches between solutions and comments under three tabs. OnCreateView wires the action bar
 * buttons, a popup menu view, gesture detectors, view model events and MvvmCross bindings. Two tab
 * rows and two add-comment views exist, one inline and one pinned, and OnScrollChanged swaps
 * between them as the scroll passes the inline tabs. tabLayout_TabSelected keeps both tab rows in
 * step and rebinds the shared adapter through bindings tagged with _clearKey. The selected tab
 * index goes into the saved state bundle and is read back when the view model is built here.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platform;
using MvvmCross.Core.ViewModels;
using Velbedex.Core.Contracts.ViewModels;
using Velbedex.Core.Managers.General;
using Velbedex.Core.ViewModels;
using Velbedex.Droid.Helpers;
using Velbedex.Droid.Views.Controls;
using Uri = Android.Net.Uri;
using Java.Lang;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Droid.Views.Controls.AttachmentEditor;
using View = Android.Views.View;
using ActionBar = Android.Support.V7.App.ActionBar;
using TaskStackBuilder = Android.Support.V4.App.TaskStackBuilder;

namespace Velbedex.Droid.Views
{
    /// <summary>
    /// The class implements the scroll listener so OnScrollChanged runs for the main scroll view
    /// between OnStart and OnStop. It implements the touch listener so OnTouch gets touches from
    /// the scroll view, the question web view and the loading web view.
    /// </summary>
    [Activity(Label = "", Theme = "@style/MyActionBarTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class QuestionView : MvxFragment<QuestionViewModel>, ViewTreeObserver.IOnScrollChangedListener, View.IOnTouchListener
    {
        private ActionBar _actionBar;
        private LinearLayout _bottomNavigationView;
        private InputMethodManager imm;
        private TabLayout _tabLayout;
        /// <summary>
        /// A second tab row pinned at the top while the inline _tabLayout is scrolled out of view;
        /// both rows always carry the same three tabs and the same selection.
        /// </summary>
        private TabLayout _stickedTabs;
        private ImageButton _shareButton;
        private WebView _questionWebView;
        private ScrollView _mainScrollView;
        private AddCommentView _addCommentView;
        /// <summary>
        /// The add-comment view shown together with _stickedTabs, in place of the inline
        /// _addCommentView.
        /// </summary>
        private AddCommentView _stickedAddCommentView;
        private ClickableItemsLinearLayout _solutionlistView;
        /// <summary>
        /// The solutions list's adapter, reused for comments by swapping its item template,
        /// delegates and items source on each tab switch.
        /// </summary>
        private AdapterWithSwipeToEdit _adapter;
        /// <summary>
        /// Both detectors share one listener that runs CloseMenuCommand, so gestures on the scroll
        /// view or the question body can close the popup menu.
        /// </summary>
        private GestureDetector _detectorForMainScrollView;
        private GestureDetector _detectorForQuestionWebView;
        private ImageButton _moreButton;
        private ClickableCollectionLayout _attachmentslistView;
        private TextView _titleLabel;
        /// <summary>
        /// Popup inflated into the window's decor root rather than into this fragment's layout, so
        /// OnDestroyView must remove it by hand.
        /// </summary>
        private View _menuView;
        private QuestionHeaderView _questionHeader;
        private LinearLayout _linearLayoutInScrollView;
        private TextView _placeholderLabel;
        private TextView _stickedPlaceholderLabel;
        /// <summary>
        /// Click handler for the single-solution case, which expands the body in place before it
        /// navigates.
        /// </summary>
        private ICommand _solutionExpandCommand;
        /// <summary>
        /// Identity-only key that tags the list bindings a tab switch clears and replaces; untagged
        /// bindings survive the clear.
        /// </summary>
        private object _clearKey = new object();

        private QuestionViewModel _viewModel => ViewModel;

        public QuestionView()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // With no view model attached by navigation, one is built from the stored request and
            // the tab index is read from the saved state, defaulting to 0.
            if (_viewModel == null)
            {
                ViewModel = UiHelper.CreateViewModelFromStoreRequest("QuestionViewModel") as QuestionViewModel;
                _viewModel.SelectedTabIndex = savedInstanceState.GetInt(SELECTED_TAB_KEY, 0);
            }

            Mvx.Resolve<BottomTabBarStatusManager>().OnStatusChanged();

            base.OnCreateView(inflater, container, savedInstanceState);

            imm = (InputMethodManager) Activity.GetSystemService(Context.InputMethodService);

            var view = this.BindingInflate(Resource.Layout.QuestionViewLayout, null);

            InitLoadingAnimation(view);

            // With more than one solution a tap navigates at once. With one, the first tap on a
            // collapsed body of, say, ContentHeight 80 sets MaxHeight to -1 and returns, and a
            // second tap finds -1 and navigates.
            _solutionExpandCommand = new MvxCommand<SolutionLocalModel>(cell =>
            {
                if (ViewModel.Solutions.Count > 1)
                {
                    ViewModel.NavigateToSolutionCommand.Execute(cell);
                }
                else
                {
                    // The first row may be an MvxListItemView or a plain LinearLayout; whichever
                    // cast succeeds is used.
                    View childAt = (View)(_solutionlistView.GetChildAt(0) as MvxListItemView) ?? _solutionlistView.GetChildAt(0) as LinearLayout;
                    var webView = childAt.FindViewById<BindableWebView>(Resource.Id.webview);
                    // MaxHeight -1 means already expanded. The body is expanded in place only when
                    // its content is at least 60dp tall; ContentHeight is in CSS pixels, which
                    // match dp. Shorter bodies navigate at once.
                    if (webView.MaxHeight != -1 && webView.ContentHeight >= 60)
                    {
                        webView.MaxHeight = -1;
                        return;
                    }
                    ViewModel.NavigateToSolutionCommand.Execute(cell);
                }
            });

            _actionBar = ((AppCompatActivity)Activity).SupportActionBar;
            _actionBar.Show();
			// The title starts hidden; OnScrollChanged adds DisplayShowTitle once the inline title
			// label has scrolled away.
			_actionBar.DisplayOptions = ActionBar.DisplayShowCustom | ActionBar.DisplayHomeAsUp;
			// Elevation exists only from Lollipop on; setting it to 0 removes the shadow below the
			// action bar.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
               _actionBar.Elevation = 0;
            

            // Adding the popup to the decor root lets it float over the whole window, including
            // the action bar area.
            var rootLayout = (ViewGroup)Activity.Window.DecorView.RootView;
            _menuView = this.BindingInflate(Resource.Layout.ModalMorePopupView, null);
            rootLayout.AddView(_menuView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

            // The back arrow is tinted gray here; OnDestroyView puts a different drawable back.
            Drawable icon = Resources.GetDrawable(Resource.Drawable.arrow_icon);
            icon.SetColorFilter(Constants.MoreButtonGrayColor, PorterDuff.Mode.SrcAtop);
            _actionBar.SetHomeAsUpIndicator(icon);
            
            View customView = this.BindingInflate(Resource.Layout.question_layout_action_bar_button, null);
            _actionBar.SetCustomView(customView, new ActionBar.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, (int)GravityFlags.Right));

            _shareButton = customView.FindViewById<ImageButton>(Resource.Id.shareButton);
            _shareButton.Click += (s, e) => _viewModel?.ShareCommand.Execute();

            _moreButton = customView.FindViewById<ImageButton>(Resource.Id.moreButton);
            _moreButton.Click += (s, e) => _viewModel?.MenuCommand?.Execute();

            _linearLayoutInScrollView = view.FindViewById<LinearLayout>(Resource.Id.linear_in_scroll_view);
            _solutionlistView = view.FindViewById<ClickableItemsLinearLayout>(Resource.Id.lv_list_solution);
		    _attachmentslistView = view.FindViewById<ClickableCollectionLayout>(Resource.Id.attachments_list);

            _mainScrollView = view.FindViewById<ScrollView>(Resource.Id.mainScrollView);
		    _titleLabel = view.FindViewById<TextView>(Resource.Id.title_label);
            _questionHeader = view.FindViewById<QuestionHeaderView>(Resource.Id.question_header);
            _questionWebView = view.FindViewById<WebView>(Resource.Id.question_webview);

            // One listener serves both detectors created below.
            GestureCloseMenuCommandListener gestureCloseMenuCommandListener = new GestureCloseMenuCommandListener(this.ViewModel.CloseMenuCommand);

            _detectorForMainScrollView = new GestureDetector(_mainScrollView.Context, gestureCloseMenuCommandListener);
            _mainScrollView.SetOnTouchListener(this);

            _detectorForQuestionWebView = new GestureDetector(_questionWebView.Context, gestureCloseMenuCommandListener);
            _questionWebView.SetOnTouchListener(this);
            // Layout changes move the tab row and title label, so their positions are checked
            // again just as on a scroll.
            view.LayoutChange += View_LayoutChange;
            
            // Removed before adding so a view created again over the same view model keeps one
            // subscription each.
            _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;

            _viewModel.FileDownloaded -= _viewModel_FileDownloaded;
            _viewModel.FileDownloaded += _viewModel_FileDownloaded;

            _addCommentView = view.FindViewById<AddCommentView>(Resource.Id.addCommentView);
            _stickedAddCommentView = view.FindViewById<AddCommentView>(Resource.Id.stickedAddCommentView);
            // These delegates suit solutions; the tab handler swaps them for comment versions and
            // back.
            _adapter = _solutionlistView.Adapter as AdapterWithSwipeToEdit;
            _adapter.CanEditRowDelegate = (element) => _viewModel.CanEditSolution(element as SolutionLocalModel);
            _adapter.GetRecordIdDelegate = (item) => (item as SolutionLocalModel).LocalId;
            var attachmentsAdapter = _attachmentslistView.Adapter as MvxRecyclerAdapter;
            
            _tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabLayout);
            _stickedTabs = view.FindViewById<TabLayout>(Resource.Id.stickedTabLayout);
            // The pinned row starts hidden until OnScrollChanged sees the inline row scrolled
            // past.
            _stickedTabs.Visibility = ViewStates.Gone;

            // Both rows get the same three tabs in the same order, so a position means the same
            // tab in either row.
            TabLayout.Tab tab = _stickedTabs.NewTab();
            tab.SetText("Answers");
            _stickedTabs.AddTab(tab);

            tab = _stickedTabs.NewTab();
            tab.SetText("Comments");
            _stickedTabs.AddTab(tab);
            
            tab = _stickedTabs.NewTab();
            tab.SetText("Recommend expert");
            _stickedTabs.AddTab(tab);

            tab = _tabLayout.NewTab();
            tab.SetText("Answers");
            _tabLayout.AddTab(tab);

            tab = _tabLayout.NewTab();
            tab.SetText("Comments");
            _tabLayout.AddTab(tab);

            tab = _tabLayout.NewTab();
            tab.SetText("Recommend expert");
            _tabLayout.AddTab(tab);

            // One handler serves both rows and copies the selection across.
            _tabLayout.TabSelected += tabLayout_TabSelected;
            _stickedTabs.TabSelected += tabLayout_TabSelected;

            var set = this.CreateBindingSet<QuestionView, QuestionViewModel>();

            set.Bind(_tabLayout).For("Title").To(viewModel => viewModel);
            set.Bind(_stickedTabs).For("Title").To(viewModel => viewModel);
            // Selection flows only from the tab rows into SelectedTabIndex; the other direction
            // goes through the SelectedTabIndexChanged event.
            set.Bind(_tabLayout).For(context => context.SelectedTabPosition).To(viewModel => viewModel.SelectedTabIndex).OneWayToSource();
            set.Bind(_stickedTabs).For(context => context.SelectedTabPosition).To(viewModel => viewModel.SelectedTabIndex).OneWayToSource();
            set.Bind(_adapter).For(context => context.DeleteCommand).To(viewModel => viewModel.DeleteCommand);
            set.Bind(_adapter).For(context => context.EditCommand).To(viewModel => viewModel.EditCommand);
            set.Bind(_adapter).For(context => context.StarTappedCommand).To(viewModel => viewModel.RateSolutionCommand);
            // Only the items source is tagged with _clearKey here, so the first tab switch
            // replaces it while the delete, edit and star bindings above stay.
            set.Bind(_adapter).For(context => context.ItemsSource).To(viewModel => viewModel.Solutions).WithClearBindingKey(_clearKey);
            set.Bind(attachmentsAdapter).For(context => context.ItemsSource).To(viewModel => viewModel.Attachments);
            // The click handler is chosen once from the solution count at creation. A later return
            // to the first tab binds NavigateToSolutionCommand whatever the count.
            if (ViewModel.Solutions.Count > 1)
            {
                set.Bind(_solutionlistView).For(context => context.ItemClick).To(viewModel => viewModel.NavigateToSolutionCommand);
            }
            else
            {
                _solutionlistView.ItemClick = _solutionExpandCommand;
            }
            set.Bind(_solutionlistView).For(context => context.ItemsSource).To(viewModel => viewModel.Solutions);

            set.Bind(_actionBar).For(context => context.Title).To(viewModel => viewModel.QuestionTitle);
            set.Bind(_attachmentslistView).For(context => context.ItemClick).To(viewModel => viewModel.AttachmentTapCommand);
            
            set.Apply();

            _actionBar.SetBackgroundDrawable(new ColorDrawable(Color.White));
            HasOptionsMenu = true;

            _bottomNavigationView = Activity.FindViewById<LinearLayout>(Resource.Id.bottomNavigationView);
            // A saved index other than 0 raises TabSelected and so runs the tab handler, which
            // rebinds the list; tab 0 is already selected after AddTab.
            _tabLayout.GetTabAt(_viewModel.SelectedTabIndex).Select();
            _stickedTabs.GetTabAt(_viewModel.SelectedTabIndex).Select();

            // Changes to the index made in the view model select the same tab in both rows.
            _viewModel.SelectedTabIndexChanged -= _viewModel_SelectedTabIndexChanged;
            _viewModel.SelectedTabIndexChanged += _viewModel_SelectedTabIndexChanged;
            _viewModel.ShowSnackbar -= _viewModel_ShowSnackbar;
            _viewModel.ShowSnackbar += _viewModel_ShowSnackbar;

            _placeholderLabel = _addCommentView.FindViewById<TextView>(Resource.Id.placeholderLabel);
            _stickedPlaceholderLabel = _stickedAddCommentView.FindViewById<TextView>(Resource.Id.placeholderLabel);
            // The placeholder wording follows whether solutions are selected, so it matches the
            // restored tab.
            _placeholderLabel.Text = LocalisationManager.GetString(ViewModel.SolutionsSelected
                ? "solutionView_textView_placeholder"
                : "commentView_textView_placeholder");
            _stickedPlaceholderLabel.Text = LocalisationManager.GetString(ViewModel.SolutionsSelected
                ? "solutionView_textView_placeholder"
                : "commentView_textView_placeholder");
            // Sets the pinned and inline views and the action bar title for the starting scroll
            // position.
            OnScrollChanged();
            _tabLayout.RequestLayout();
            _stickedTabs.RequestLayout();
            return view;
        }

        void View_LayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            OnScrollChanged();
        }
        
        private void _viewModel_ShowSnackbar(string snackText)
        {
            // The text is wrapped in a white font tag and parsed as HTML; the duration is 5000 ms.
            var snackbar = Snackbar.Make(View, Html.FromHtml("<font color=\"#ffffff\">" + snackText + "</font>"), 5000);
            snackbar.Show();
        }

        /// <summary>
        /// Raises a notification that opens the downloaded file. For "/x/report.pdf" the extension
        /// becomes "pdf", the MIME type comes from MimeTypeMap, and the view intent is wrapped in a
        /// chooser.
        /// </summary>
        private void _viewModel_FileDownloaded(object sender, string pathToFile)
        {
            // GetExtension returns the part with its leading dot, such as ".pdf", and the dot is
            // removed because MimeTypeMap expects the bare extension; a path with no extension
            // yields an empty string.
            var extension = System.IO.Path.GetExtension(pathToFile).Replace(".", string.Empty);
            var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            var intent = new Intent();
            intent.SetAction(Intent.ActionView);
            File attachment = new File(pathToFile);
            intent.SetDataAndType(Uri.FromFile(attachment), mimeType);
            intent = Intent.CreateChooser(intent, "Open file");
            TaskStackBuilder stackBuilder = TaskStackBuilder.Create(Context);
            stackBuilder.AddNextIntentWithParentStack(intent);
            // Request code 10 with UpdateCurrent makes a later download update the matching
            // pending intent rather than keep the old one.
            PendingIntent resultPendingIntent = stackBuilder.GetPendingIntent(10,(int)PendingIntentFlags.UpdateCurrent);
            var builder = new NotificationCompat.Builder(Context).SetAutoCancel(true).SetContentIntent(resultPendingIntent).SetContentTitle("File downloaded")
                .SetSmallIcon(Android.Resource.Drawable.StatSysDownload).SetContentText(System.IO.Path.GetFileName(pathToFile));
            NotificationManager notificationManager = (NotificationManager)Context.GetSystemService(Context.NotificationService);
            // The fixed id makes each new download notification replace the one before.
            notificationManager.Notify(FileDownloadedNotificationId, builder.Build());
        }

        /// <summary>
        /// Id shared by every file-downloaded notification.
        /// </summary>
        private static readonly int FileDownloadedNotificationId = 1000;

        /// <summary>
        /// Removes the scroll listener that OnStart adds, so scrolls are not handled while the
        /// fragment is stopped.
        /// </summary>
        public override void OnStop()
        {
            base.OnStop();
            _actionBar.SetShowHideAnimationEnabled(false);
            _mainScrollView.ViewTreeObserver.RemoveOnScrollChangedListener(this);
        }

        public override void OnStart()
        {
            base.OnStart();
            _actionBar.SetShowHideAnimationEnabled(true);
            _actionBar.Show();
            // Registered here and removed in OnStop, so each start adds the listener once.
            _mainScrollView.ViewTreeObserver.AddOnScrollChangedListener(this);
        }

        public override void OnResume()
        {
            base.OnResume();
            _actionBar.Show();
            // Resumes the web view paused in OnPause.
            _questionWebView.OnResume();
        }

        /// <summary>
        /// Undoes what OnCreateView put outside this fragment's layout: hides the action bar,
        /// closes the menu state and removes the popup from the decor root.
        /// </summary>
        public override void OnDestroyView()
    	{
            base.OnDestroyView();
            _actionBar.Hide();
            _viewModel.IsMenuOpen = false;

            ((ViewGroup) _menuView.Parent).RemoveView(_menuView);
            // Puts back the back-button drawable, tinted the same gray.
            Drawable icon = Resources.GetDrawable(Resource.Drawable.arrow_back_blue_button);
            icon.SetColorFilter(Constants.MoreButtonGrayColor, PorterDuff.Mode.SrcAtop);
            _actionBar.SetHomeAsUpIndicator(icon);
        }

        private void _viewModel_SelectedTabIndexChanged(object sender, int newValue)
        {
            // Select on a tab that is not current raises TabSelected, so the tab handler runs and
            // rebinds the list.
            _tabLayout.GetTabAt(newValue).Select();
            _stickedTabs.GetTabAt(newValue).Select();
        }

        private void InitLoadingAnimation(View view)
        {
            // The loading animation web view is shown only if data is loading when the view is
            // created. It runs a local asset page with JavaScript and DOM storage enabled.
            var webView = (WebView)view.FindViewById(Resource.Id.questionLoadingWebView);
            webView.Visibility = _viewModel.IsDataLoading ? ViewStates.Visible : ViewStates.Gone;
            
            webView.SetScrollContainer(false);

            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.DomStorageEnabled = true;
            webView.Settings.LoadsImagesAutomatically = true;

            webView.SetWebChromeClient(new WebChromeClient());
            
            webView.LoadUrl("file:///android_asset/loading_animation_question.html");
            // Touches on the animation also close the menu through OnTouch.
            webView.SetOnTouchListener(this);
        }

        /// <summary>
        /// Hides the keyboard if it is showing, then feeds the event to the scroll view detector.
        /// The web view detector sees it only when the first returns false. Returning true consumes
        /// the touch.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (imm.IsActive)
            {
                imm.HideSoftInputFromWindow(_mainScrollView.WindowToken, 0);
            }

            return _detectorForMainScrollView.OnTouchEvent(e) ||
                   _detectorForQuestionWebView.OnTouchEvent(e);
        }

        /// <summary>
        /// Unsubscribes both rows first so the Select calls on the other row do not run this
        /// handler again, then subscribes them back.
        /// </summary>
        private void tabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            _tabLayout.TabSelected -= tabLayout_TabSelected;
            _stickedTabs.TabSelected -= tabLayout_TabSelected;
            
            _tabLayout.GetTabAt(e.Tab.Position).Select();
            _stickedTabs.GetTabAt(e.Tab.Position).Select();

            _tabLayout.TabSelected += tabLayout_TabSelected;
            _stickedTabs.TabSelected += tabLayout_TabSelected;

            UiHelper.HideKeyboard(Activity);

            _viewModel.IsMenuOpen = false;

            // Bindings made with this set carry _clearKey, so the next tab switch can clear them.
            var set = this.CreateBindingSet<QuestionView, QuestionViewModel>();
            // This runs for every position. The third tab has no branch below, so the list and
            // placeholders keep what the previous tab set.
            _viewModel.SelectedTabIndex = e.Tab.Position;

            if (e.Tab.Position == 0)
            {
                _placeholderLabel.Text = LocalisationManager.GetString("solutionView_textView_placeholder");
                _stickedPlaceholderLabel.Text = LocalisationManager.GetString("solutionView_textView_placeholder");
                _adapter.ItemTemplateId = Resource.Layout.SolutionViewDetailsLayout;
                _adapter.CanEditRowDelegate = (element) => _viewModel.CanEditSolution(element as SolutionLocalModel);
                _adapter.GetRecordIdDelegate = (item) => (item as SolutionLocalModel).LocalId;
                // Clears the tagged bindings of either tab before binding the solution versions,
                // so two items sources are never bound at once.
                BindingContext.ClearBindings(_clearKey);

                set.Bind(_adapter).For(context => context.StarTappedCommand).To(viewModel => viewModel.RateSolutionCommand).WithClearBindingKey(_clearKey);
                set.Bind(_adapter).For(context => context.ItemsSource).To(viewModel => viewModel.Solutions).WithClearBindingKey(_clearKey);

                set.Bind(_solutionlistView).For(context => context.ItemClick).To(viewModel => viewModel.NavigateToSolutionCommand).WithClearBindingKey(_clearKey);

                set.Apply();

                // A single solution is shown expanded as soon as the solutions tab comes back.
                if(ViewModel.Solutions.Count == 1)
                    ExpandFirstSolution();
            }

            if (e.Tab.Position == 1)
            {
                // The background turns white only when there are comments to show.
                if (_viewModel.Comments.Count != 0)
                {
                    _mainScrollView.SetBackgroundColor(Color.White);
                }

                _placeholderLabel.Text = LocalisationManager.GetString("commentView_textView_placeholder");
                _stickedPlaceholderLabel.Text = LocalisationManager.GetString("commentView_textView_placeholder");
                _adapter.CanEditRowDelegate = (element) => _viewModel.CanEditComment(element as CommentLocalModel);
                _adapter.GetRecordIdDelegate = (item) => (item as CommentLocalModel).LocalId;
                _adapter.ItemTemplateId = Resource.Layout.CommentViewDetailsLayout;
                // Comment rows get no click or star action.
                _solutionlistView.ItemClick = null;
                _adapter.StarTappedCommand = null;
                BindingContext.ClearBindings(_clearKey);

                set.Bind(_adapter).For(context => context.ItemsSource).To(viewModel => viewModel.Comments).WithClearBindingKey(_clearKey);
                set.Apply();
            }
        }

        /// <summary>
        /// IsMine controls the more button. A Solutions change with exactly one solution expands
        /// its body now, or on the first child added if the list has none yet. A null list gives
        /// null from ?. and does nothing.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.IsMine))
            {
                _moreButton.Visibility = _viewModel.IsMine ? ViewStates.Visible : ViewStates.Gone;
            }
            else if (e.PropertyName == nameof(ViewModel.Solutions))
            {
                if (ViewModel.Solutions?.Count == 1)
                {
                    if (_solutionlistView.ChildCount == 0)
                    {
                        // Remove-then-add keeps a single subscription if Solutions changes again
                        // before a row appears.
                        _solutionlistView.ChildViewAdded -= _solutionlistView_ChildViewAdded;
                        _solutionlistView.ChildViewAdded += _solutionlistView_ChildViewAdded; 
                    }
                    else
                    {
                        ExpandFirstSolution();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the first row's body to unlimited height (-1). It does nothing when there is no row
        /// or no web view in it.
        /// </summary>
        private void ExpandFirstSolution()
        {
            View childAt = (View)(_solutionlistView.GetChildAt(0) as MvxListItemView) ?? _solutionlistView.GetChildAt(0) as LinearLayout;
            BindableWebView webView = childAt?.FindViewById<BindableWebView>(Resource.Id.webview);
            if (webView != null)
            {
                webView.MaxHeight = -1;
            }
        }

        /// <summary>
        /// One-shot: expands on the first added row, then unsubscribes.
        /// </summary>
        private void _solutionlistView_ChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            ExpandFirstSolution();
            _solutionlistView.ChildViewAdded -= _solutionlistView_ChildViewAdded; 
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pausing the question web view stops its page work while the fragment is in the
            // background; OnResume resumes it.
            _questionWebView.OnPause();
        }

        /// <summary>
        /// For a tab row at y=400, a ScrollY of 401 shows the pinned views and hides the inline
        /// ones. Invisible, not Gone, keeps the inline views' space, so their positions and the
        /// content below do not shift.
        /// </summary>
        public void OnScrollChanged()
        {
            int scrollViewScrollYPosition = _mainScrollView.ScrollY;
            float tabLayoutYPosition = _tabLayout.GetY();
            // This is the bottom edge of the title label, its top plus its height.
            float titleLabelYPosition = _titleLabel.GetY() + _titleLabel.Height;

            if (scrollViewScrollYPosition > tabLayoutYPosition)
            {
                // Visibility is changed only on a crossing, not on every scroll event.
                if (_stickedTabs.Visibility != ViewStates.Visible)
                {
                    _stickedTabs.Visibility = ViewStates.Visible;
                    _tabLayout.Visibility = ViewStates.Invisible;
                    _stickedAddCommentView.Visibility = ViewStates.Visible;
                    _addCommentView.Visibility = ViewStates.Invisible;
                }
            }
            else
            {
                if (_stickedTabs.Visibility != ViewStates.Gone)
                {
                    _stickedTabs.Visibility = ViewStates.Gone;
                    _tabLayout.Visibility = ViewStates.Visible;
                    _stickedAddCommentView.Visibility = ViewStates.Gone;
                    _addCommentView.Visibility = ViewStates.Visible;
                }
            }

            // For a title label at y=100 with height 60, a ScrollY above 160 adds the question
            // title to the action bar.
            if (scrollViewScrollYPosition > titleLabelYPosition)
            {
                _actionBar.DisplayOptions = ActionBar.DisplayShowCustom | ActionBar.DisplayShowTitle | ActionBar.DisplayHomeAsUp;
            }
            else
            {
                _actionBar.DisplayOptions = ActionBar.DisplayShowCustom | ActionBar.DisplayHomeAsUp;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The index is read back in OnCreateView when it builds the view model itself.
            outState.PutInt(SELECTED_TAB_KEY, _viewModel.SelectedTabIndex);
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Bundle key shared by save and restore.
        /// </summary>
        private const string SELECTED_TAB_KEY = "SELECTED_TAB_KEY";
    }
}
