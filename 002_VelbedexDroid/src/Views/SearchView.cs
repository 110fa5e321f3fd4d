/*
 * Fragment for a search bar that stretches to full width when it takes focus and shrinks back to a
 * centred, inset box when search ends. It also hosts the question-writing panels: tag and
 * attachment chips, a tag editor, and an HTML description editor with user mentions. OnCreateView
 * finds the views and gives the two chip controls their sizing and view callbacks. It also
 * subscribes to view-model events, detaching each handler first, and binds the adapters and lists.
 * After that, view-model events and property changes show or hide the menu overlay, bottom panels,
 * keyboard and editors. OnDestroyView drops the view-model subscriptions, and BackPressed decides
 * whether the fragment consumes the back key.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using AndroidHUD;
using Java.Lang;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Velbedex.Core.Helpers;
using Velbedex.Core.Interfaces;
using Velbedex.Core.Managers;
using Velbedex.Core.Managers.Dialogs.Abstract;
using Velbedex.Core.Managers.General;
using Velbedex.Core.Models;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Core.ViewModels;
using Velbedex.Droid.Components;
using Velbedex.Droid.Helpers;
using Velbedex.Droid.UiConverters;
using Velbedex.Droid.Views.Controls;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using AlertDialog = Android.Support.V7.App.AlertDialog;
using Android.Text;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using Velbedex.Core.Models.LocalModels.FilesSources;
using Velbedex.Droid.Views.Controls.Dialogs;

namespace Velbedex.Droid.Views
{
    /// <summary>
    /// Serves as the back-key handler through BackPressed and as the touch listener for the
    /// attachment chips through OnTouch.
    /// </summary>
    [Activity(Label = "SearchView", Theme = "@style/MyNoActionBarShadowTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SearchView : MvxFragment<SearchViewModel>, IHandleBack, View.IOnTouchListener
    {
        LinearLayout searchLayout;
        RelativeLayout mainLayout;
        RelativeLayout bottomPanel;
        View logo;
        View shadowView;
        EditText SearchTextBox;
        Button addQuestionButton;

        /// <summary>
        /// Tints read from resources in OnCreateView; lightBlue and buttonDisabledColor also decide
        /// the arrow drawable's alpha through their alpha channel.
        /// </summary>
        Color lightBlue;
        Color tintGreyColor;
        Color tintWhiteColor;
        Color buttonDisabledColor;

        /// <summary>
        /// Bottom navigation bar that OpenMenuElements shows and CloseMenuElments hides, together
        /// with shadowView.
        /// </summary>
        AddQuestionToolbar bottomBar;
        View view;
        ImageView backButton;
        ImageView clearButton;
        /// <summary>
        /// Arrow drawn at the right of the add-question button; it is re-tinted whenever
        /// AddButtonEnabled changes or the view model raises BackToSearchMode.
        /// </summary>
        Drawable rightDrawable;
        ClickableCollectionLayout _tagGroup;
        ClickableCollectionLayout _fileGroup;
        MvxListView _foundQuestionsListView;
        TextView addModeText;
        /// <summary>
        /// Input method manager used to show and hide the soft keyboard; every hide call passes the
        /// search box's window token.
        /// </summary>
        InputMethodManager imm;
        ClickableItemsLinearLayout _autocompleteTagList;
        
        /// <summary>
        /// WebView-based description editor; it raises MentioningUser as the user types a mention
        /// and ContentReady once its content can be read back.
        /// </summary>
        EditorWebView _descriptionEditor;
        AdvancedTagControl tagsCollectionView;
        AdvancedTagControl attachmentCollection;

        TextView _descriptionTextView;
        HtmlToFormattedStringValueConverter _converter;

        ClickableItemsLinearLayout mentionedUsersList;
        ScrollView mentionedUsersScrollview;

        /// <summary>
        /// Shorthand for the typed ViewModel; both names are used interchangeably below.
        /// </summary>
        SearchViewModel _viewModel => ViewModel;
        CustomMaterialEdit _tagTextEdit;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded: the layout is inflated with BindingInflate so
            // MvvmCross bindings in the XML are attached to this fragment's binding context.
            base.OnCreateView(inflater, container, savedInstanceState);
            imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            view = this.BindingInflate(Resource.Layout.FragmentSearch, null);
            mainLayout = view.FindViewById<RelativeLayout>(Resource.Id.main_layout);
            lightBlue = Resources.GetColor(Resource.Color.lightBlue);
            tintGreyColor = Resources.GetColor(Resource.Color.tintGreyColor);
            buttonDisabledColor = Resources.GetColor(Resource.Color.disabled_button_text);
            var clearImage = view.FindViewById<ImageView>(Resource.Id.searchView_Input_clearBugImageView);

            tagsCollectionView = view.FindViewById<AdvancedTagControl>(Resource.Id.tags_list);
            // Each chip control takes a width and a view callback per index, plus a callback pair
            // for a trailing "+N" summary chip. It is capped at two rows.
            tagsCollectionView.GetViewSizeForIndex = TagCollectionGetItemSize;
            tagsCollectionView.GetViewForIndex = TagCollectionGetView;
            tagsCollectionView.GetLastItemSize = GetLastItemSize;
            tagsCollectionView.GetLastItemView = GetLastItemView;
            tagsCollectionView.MaxRowsCount = 2;

            attachmentCollection = view.FindViewById<AdvancedTagControl>(Resource.Id.attachments_list);
            attachmentCollection.GetViewSizeForIndex = AttachmentCollectionGetItemSize;
            attachmentCollection.GetViewForIndex = AttachmentCollectionGetView;
            attachmentCollection.GetLastItemSize = AttachmentGetLastItemSize;
            attachmentCollection.GetLastItemView = AttachmentGetLastItemView;
            attachmentCollection.MaxRowsCount = 2;

            _tagGroup = view.FindViewById<ClickableCollectionLayout>(Resource.Id.tags_clickable_recycler_view);
            var tagAdapter = new AdapterToCancelTag(BindingContext as IMvxAndroidBindingContext) { ItemTemplateId = Resource.Layout.TagEditItem };
            _tagGroup.Adapter = tagAdapter;

            bottomPanel = view.FindViewById<RelativeLayout>(Resource.Id.bottomPanel);
            addQuestionButton = view.FindViewById<Button>(Resource.Id.postQuestionButton);
            bottomBar = view.FindViewById<AddQuestionToolbar>(Resource.Id.bottomNav);


            backButton = view.FindViewById<ImageView>(Resource.Id.searchView_backButton);
            clearButton = view.FindViewById<ImageView>(Resource.Id.searchView_Input_clearBugImageView);
            shadowView = view.FindViewById<View>(Resource.Id.shadow);
            SearchTextBox = view.FindViewById<EditText>(Resource.Id.searchTextField);
            addModeText = view.FindViewById<TextView>(Resource.Id.title_mode);

            _descriptionEditor = view.FindViewById<EditorWebView>(Resource.Id.descriptionEditor);
            // Removing before adding keeps exactly one MentioningUser handler attached even if
            // this line runs again for the same editor.
            _descriptionEditor.MentioningUser -= _descriptionEditor_MentioningUser;
            _descriptionEditor.MentioningUser += _descriptionEditor_MentioningUser;

            SearchTextBox.Hint = LocalisationManager.GetString("search_textField_placeholder");
            // Caps the typed question title at QuestionTitleMaxLength characters. The filter is
            // applied again when IsInSearchMode changes, in case the limit changed with the mode.
            SearchTextBox.SetFilters(new IInputFilter[] {new InputFilterLengthFilter(ViewModel.QuestionTitleMaxLength) });

            _descriptionEditor.SetPlaceholder(LocalisationManager.GetString("askNewQuestion_description_descriptionPlaceholder"));

            var tagButtonText = view.FindViewById<Button>(Resource.Id.tagButton_Label);
            tagButtonText.Text = _viewModel.PostButtonText;

            var btnFont = Typeface.CreateFromAsset(Context.Assets, "Fonts/Roboto-Medium.ttf");
            tagButtonText.SetTypeface(btnFont, TypefaceStyle.Normal);

            var addButton = view.FindViewById<Button>(Resource.Id.saveButton);
            addButton.Text = LocalisationManager.GetString("askNewQuestion_addFileButton");

            _fileGroup = view.FindViewById<ClickableCollectionLayout>(Resource.Id.files_clickable_recycler_view);
            var fileAdapter = new AdapterToCancelAttachment(BindingContext as IMvxAndroidBindingContext) { ItemTemplateId = Resource.Layout.FileEditItem };
            _fileGroup.Adapter = fileAdapter;

            _autocompleteTagList = view.FindViewById<ClickableItemsLinearLayout>(Resource.Id.tagsList);
            (_autocompleteTagList.Adapter as AdapterWithSwipeToEdit).CanEditRowDelegate = i => false;
            // Tapping a suggestion writes its text into SelectedTagsSuggestion, which the view
            // model acts on.
            _autocompleteTagList.ItemClick = new MvxCommand<string>(s => ViewModel.SelectedTagsSuggestion = s);


            // The dimming overlay starts hidden and is drawn at half opacity once OpenMenuElements
            // makes it visible.
            shadowView.Visibility = ViewStates.Gone;
            shadowView.Alpha = 0.5f;

            clearImage.SetColorFilter(Color.Black, PorterDuff.Mode.SrcAtop);

            searchLayout = view.FindViewById<LinearLayout>(Resource.Id.searchLayout);
            // Elevation and status bar colour exist only from Lollipop (API 21), so older devices
            // keep the defaults.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                searchLayout.Elevation = 4;
                Activity.Window.SetStatusBarColor(Resources.GetColor(Resource.Color.backgroundColor));
            }

            logo = view.FindViewById(Resource.Id.logo_image);
            // These toolbar views are looked up in the host activity, not in this fragment's
            // layout, so the activity's layout must contain them before this fragment is created.
            var title = Activity.FindViewById<TextView>(Resource.Id.toolbar_title);
            var toolbarSubtitle = Activity.FindViewById<TextView>(Resource.Id.toolbar_subtitle);
            var searchButton = Activity.FindViewById<ImageView>(Resource.Id.searchNavigationBarButton);
            var menuButton = Activity.FindViewById<ImageView>(Resource.Id.menuNavigationBarButton);
            var closeSearchButton = Activity.FindViewById<ImageView>(Resource.Id.searchViewNavigationBarCloseButton);
            var searchToolbarSubtitle = Activity.FindViewById<TextView>(Resource.Id.searchViewNavigationBarTitle);

            tintWhiteColor = Resources.GetColor(Resource.Color.tintWhiteColor);
            title.SetTextColor(tintGreyColor);
            toolbarSubtitle.SetTextColor(tintGreyColor);
            searchToolbarSubtitle.SetTextColor(tintWhiteColor);
            searchButton.SetColorFilter(tintGreyColor);
            menuButton.SetColorFilter(tintGreyColor);
            closeSearchButton.SetColorFilter(tintWhiteColor);

            _tagTextEdit = view.FindViewById<CustomMaterialEdit>(Resource.Id.custom_text_edit);
            _tagTextEdit.Hint = LocalisationManager.GetString("askNewQuestion_tags_tagsPlaceholder");

            var cancelTagButton = view.FindViewById<Button>(Resource.Id.cancelTagButton);
            cancelTagButton.Text = LocalisationManager.GetString("cancelButton_title");

            var saveTagButton = view.FindViewById<Button>(Resource.Id.saveTagButton);
            saveTagButton.Text = LocalisationManager.GetString("saveButton_title");

            _foundQuestionsListView = view.FindViewById<MvxListView>(Resource.Id.questionSearchListView);

            mentionedUsersList = view.FindViewById<ClickableItemsLinearLayout>(Resource.Id.mentionedUsersList);
            (mentionedUsersList.Adapter as AdapterWithSwipeToEdit).CanEditRowDelegate = i => false;
            mentionedUsersScrollview = view.FindViewById<ScrollView>(Resource.Id.desctiptionScrollview);

            // The view model can outlive this view. Each -= before += stops handlers piling up
            // when the view is recreated, and OnDestroyView removes the same set.
            ViewModel.ExitFromSearchMode -= ViewModel_ExitFromSearchMode;
            ViewModel.ExitFromSearchMode += ViewModel_ExitFromSearchMode;

            ViewModel.AddModeChanged -= _searchViewModel_AddModeChanged;
            ViewModel.AddModeChanged += _searchViewModel_AddModeChanged;

            ViewModel.OpenAddMenu -= _searchViewModel_OpenAddMenu;
            ViewModel.OpenAddMenu += _searchViewModel_OpenAddMenu;

            ViewModel.CloseAddMenu -= _searchViewModel_CloseAddMenu;
            ViewModel.CloseAddMenu += _searchViewModel_CloseAddMenu;

            ViewModel.BackToSearchMode -= _searchViewModel_BackToSearchMode;
            ViewModel.BackToSearchMode += _searchViewModel_BackToSearchMode;

            ViewModel.PropertyChanged -= _searchViewModel_PropertyChanged;
            ViewModel.PropertyChanged += _searchViewModel_PropertyChanged;

            ViewModel.ToAttachmentEditMode -= _searchViewModel_ToAttachmentEditMode;
            ViewModel.ToAttachmentEditMode += _searchViewModel_ToAttachmentEditMode;

            ViewModel.UserMentioned -= _searchViewModel_UserMentioned;
            ViewModel.UserMentioned += _searchViewModel_UserMentioned;

            // Mutate gives this drawable its own state, so the colour filter and alpha set here do
            // not leak to other users of the down_arrow resource.
            rightDrawable = Resources.GetDrawable(Resource.Drawable.down_arrow);
            rightDrawable.Mutate();
            rightDrawable.SetColorFilter(_viewModel.AddButtonEnabled ? lightBlue : buttonDisabledColor,
            PorterDuff.Mode.SrcAtop);
            // Uses the chosen colour's alpha channel as the drawable alpha, so a fully opaque
            // colour gives 255 and a translucent disabled colour dims the arrow.
            rightDrawable.Alpha = (int)(_viewModel.AddButtonEnabled ? lightBlue : buttonDisabledColor).A;
            addQuestionButton.SetCompoundDrawablesWithIntrinsicBounds(null, null, rightDrawable, null);

            // Gaining focus on the search box expands it through StartAnimation(true); the back
            // arrow collapses it.
            SearchTextBox.FocusChange += SearchTextBox_FocusChange;
            backButton.Touch += BackButton_Touch;

            _descriptionTextView = view.FindViewById<TextView>(Resource.Id.testDescription);
            _converter = new HtmlToFormattedStringValueConverter();

            // The binding set connects adapters and chip controls to the view-model lists and
            // commands; nothing is bound until Apply runs.
            var set = this.CreateBindingSet<SearchView, SearchViewModel>();

            set.Bind(tagAdapter)
                .For(a => a.ItemsSource)
                .To(vm => vm.EditTagsList);

            set.Bind(tagAdapter)
                .For(a => a.CancelTagCommand)
                .To(vm => vm.RemoveTagCommand);

            set.Bind(fileAdapter)
                .For(a => a.ItemsSource)
                .To(vm => vm.EditFilesList);

            set.Bind(fileAdapter)
                .For(a => a.CancelAttachmentCommand)
                .To(vm => vm.RemoveFileCommand);

            set.Bind(attachmentCollection)
                .For(a => a.ItemsSource)
                .To(vm => vm.Files);

            set.Bind(addModeText)
                .For(v => v.Text)
                .To(vm => vm.SearchBottomText);


            set.Bind(tagsCollectionView)
                .For(v => v.ItemsSource)
                .To(vm => vm.Tags);

            set.Apply();

            // Reports the current search mode to the shared tab bar manager; PropertyChanged
            // reports it again on each mode change, and OnDetach reports false.
            Mvx.Resolve<BottomTabBarStatusManager>().OnStatusChanged(ViewModel.IsInSearchMode);

            // Restores the layout for the current mode. While a question is being edited, the
            // expanded layout is set directly with no animation. Otherwise the focus request
            // raises FocusChange, and gaining focus runs StartAnimation(true).
            if (_viewModel.IsInSearchMode)
            {
                if (ViewModel.IsEditingQuestion)
                {
                    LayoutToSearch();
                }
                else
                {
                    SearchTextBox.RequestFocus();
                }
            }
            else
            {
                SearchTextBox.ClearFocus();
            }

            // The listener never consumes a touch (see OnTouch), so the chip control keeps its
            // normal touch handling.
            attachmentCollection.SetOnTouchListener(this);

            // When a description exists, the preview shows DescriptionPlaceholder wrapped in an
            // HTML div and converted to formatted text. One pass turns each double newline into a
            // single one, so "a\n\nb" becomes "a\nb" and "\n\n\n\n" becomes "\n\n". Text that does
            // not fit ends in an ellipsis.
            if (!string.IsNullOrEmpty(ViewModel.DescriptionText))
            {
                _descriptionTextView.SetText((_converter.Convert(
                        $" <div class='nxt-description'>{ViewModel.DescriptionPlaceholder}</div>", typeof(ICharSequence),
                        null, CultureInfo.CurrentCulture) as
                    ICharSequence).ToString()
                    .Replace("\n\n", "\n"), TextView.BufferType.Normal);
                _descriptionTextView.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                _descriptionTextView.Text = string.Empty;
            }

            return view;
        }

        /// <summary>
        /// Removes every view-model handler that OnCreateView attached, so the view model holds no
        /// reference to this destroyed view.
        /// </summary>
        public override void OnDestroyView()
        {
            ViewModel.ExitFromSearchMode -= ViewModel_ExitFromSearchMode;
            ViewModel.AddModeChanged -= _searchViewModel_AddModeChanged;
            ViewModel.OpenAddMenu -= _searchViewModel_OpenAddMenu;
            ViewModel.CloseAddMenu -= _searchViewModel_CloseAddMenu;
            ViewModel.BackToSearchMode -= _searchViewModel_BackToSearchMode;
            ViewModel.PropertyChanged -= _searchViewModel_PropertyChanged;
            ViewModel.ToAttachmentEditMode -= _searchViewModel_ToAttachmentEditMode;
            ViewModel.UserMentioned -= _searchViewModel_UserMentioned;

            // While a question is being edited, the host activity's action bar is shown again as
            // this view goes away.
            if (ViewModel.IsEditingQuestion)
            {
                (Activity as AppCompatActivity).SupportActionBar.Show();
            }

            base.OnDestroyView();
        }

        /// <summary>
        /// The view model asks to leave search mode; collapsing still keeps search mode if
        /// SearchText is non-empty.
        /// </summary>
        void ViewModel_ExitFromSearchMode(object sender, EventArgs e)
        {
            StartAnimation(false);
        }

        /// <summary>
        /// Builds the trailing summary chip for attachments. Its text is the count that did not
        /// fit; for example, 7 files with 4 visible gives "+3".
        /// </summary>
        View AttachmentGetLastItemView()
        {
            var fileItemTemplate = this.BindingInflate(Resource.Layout.FileItem, null);

            var items = ViewModel.Files;
            fileItemTemplate.FindViewById<TextView>(Resource.Id.attachmentButtonText).Text = $"+{items.Count - attachmentCollection.VisibleItemsCount}";

            fileItemTemplate.FindViewById<TextView>(Resource.Id.attachmentButtonText).Alpha = 1.0f;

            return fileItemTemplate;
        }

        /// <summary>
        /// The attachment summary chip reserves the same width as the tag summary chip.
        /// </summary>
        int AttachmentGetLastItemSize()
        {
            return GetLastItemSize();
        }

        /// <summary>
        /// Builds the chip for the file at index, showing its ShortName; the index comes from the
        /// control and must be inside ViewModel.Files.
        /// </summary>
        View AttachmentCollectionGetView(int index)
        {
            var fileItemTemplate = this.BindingInflate(Resource.Layout.FileItem, null);
            var item = ViewModel.Files[index];
            fileItemTemplate.FindViewById<TextView>(Resource.Id.attachmentButtonText).Text =
                item.ShortName;

            return fileItemTemplate;
        }

        /// <summary>
        /// Chip width is the measured ShortName width plus 19 dp of padding; at density 2.0 a 60 px
        /// name gives 60 + 38 = 98 px.
        /// </summary>
        int AttachmentCollectionGetItemSize(int index)
        {
            var title =
                ViewModel.Files[index].ShortName;

            var widthInPx = CalculateWidth(title, "Roboto-Regular", 14);

            return (int)widthInPx + (int)(19 * Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Trailing tag chip text is the number of tags not shown; for example, 9 tags with 6
        /// visible gives "+3".
        /// </summary>
        View GetLastItemView()
        {
            var tagEditItemTemplate = this.BindingInflate(Resource.Layout.TagItem, null);

            var items = ViewModel.Tags;
            tagEditItemTemplate.FindViewById<TextView>(Resource.Id.tagButtonText).Text = $"+{items.Count - tagsCollectionView.VisibleItemsCount}";

            tagEditItemTemplate.FindViewById<TextView>(Resource.Id.tagButtonText).Alpha = 1.0f;

            return tagEditItemTemplate;
        }

        /// <summary>
        /// The summary chip always reserves the width measured from "+10" plus 19 dp, whatever
        /// count it actually shows.
        /// </summary>
        int GetLastItemSize()
        {
            var title =
                "+10";

            var widthInPx = CalculateWidth(title, "Roboto-Regular", 14);

            return (int)widthInPx + (int)(19 * Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// Builds the chip for the tag at index, showing its DisplayText.
        /// </summary>
        View TagCollectionGetView(int index)
        {
            var tagEditItemTemplate = this.BindingInflate(Resource.Layout.TagItem, null);
            var item = ViewModel.Tags[index];
            tagEditItemTemplate.FindViewById<TextView>(Resource.Id.tagButtonText).Text =
                item.DisplayText;

            return tagEditItemTemplate;
        }

        /// <summary>
        /// Measures text with a throwaway TextView's paint at the given size in scaled pixels.
        /// GetTextBounds returns the tight bounds of the drawn glyphs, and the result is their
        /// width in pixels. Null or empty text measures as 0.
        /// </summary>
        public double CalculateWidth(string text, string fontFamilly, double fontSize)
        {
            var bounds = new Rect();
            var textView = new TextView(Context) { TextSize = (float)fontSize };

            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }

            textView.Paint.GetTextBounds(text, 0, text.Length, bounds);
            return bounds.Width();
        }

        /// <summary>
        /// Tag chip width is the measured DisplayText width plus 19 dp of padding, computed the
        /// same way as for attachment chips.
        /// </summary>
        int TagCollectionGetItemSize(int index)
        {
            var title =
                ViewModel.Tags[index].DisplayText;

            var widthInPx = CalculateWidth(title, "Roboto-Regular", 14);

            return (int)widthInPx + (int)(19 * Resources.DisplayMetrics.Density);
        }

        /// <summary>
        /// When a user is picked from the suggestions, the editor turns the mention being typed
        /// into a mention of that username and id.
        /// </summary>
        void _searchViewModel_UserMentioned(object sender, UserModel e)
        {
            _descriptionEditor.ApplyMention(e.Username, e.Id);
        }

        /// <summary>
        /// Runs while a mention is typed. The suggestion list is moved to sit under the cursor, and
        /// mention mode is switched on or off from the typed text.
        /// </summary>
        void _descriptionEditor_MentioningUser(object sender, string e)
        {
            // Layout parameters are changed on the UI thread because this handler may be called
            // from another thread.
            Activity.RunOnUiThread(new Action(() =>
            {
                RelativeLayout.LayoutParams param = new RelativeLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                // Top margin is (CursorPosition + 37) dp; for example, cursor 100 at density 2.0
                // gives 274 px.
                param.SetMargins(0,
                    (int)((_descriptionEditor.CursorPosition + 37) * Resources.DisplayMetrics.Density), 0, 0);
                mentionedUsersList.LayoutParameters = param;
            }));

            // Non-breaking spaces (code 160) count as ordinary spaces. Any space in the fragment
            // ends mentioning and clears MentioningText; text with no space stays the mention
            // query.
            e = e.Replace((char)160, ' ');
            ViewModel.IsUserMentioning = !e.Contains(' ');
            ViewModel.MentioningText = ViewModel.IsUserMentioning ? e : null;
        }

        void _searchViewModel_ToDescriptionEditMode(object sender, EventArgs e)
        {
            _descriptionEditor.SetEditorContent(ViewModel.DescriptionText);
            CloseMenuElments();
            imm.HideSoftInputFromWindow(SearchTextBox.WindowToken, 0);
        }

        /// <summary>
        /// Attachment editing replaces the menu: the overlay and bottom bar are hidden and the
        /// keyboard is closed.
        /// </summary>
        void _searchViewModel_ToAttachmentEditMode(object sender, EventArgs e)
        {
            CloseMenuElments();
            imm.HideSoftInputFromWindow(SearchTextBox.WindowToken, 0);
        }

        /// <summary>
        /// Tag entry stays enabled only while MaxCountOfTagsAdded is false, so once the view model
        /// reports the limit reached, no more tags can be typed.
        /// </summary>
        void _searchViewModel_CollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (_viewModel.MaxCountOfTagsAdded)
            {
                _tagTextEdit.Enabled = false;
            }
            else
            {
                _tagTextEdit.Enabled = true;
            }
        }
        
        /// <summary>
        /// Branches are tested in order, and each event runs at most one of them. A change of
        /// IsEditingTags or IsEditingDesctiption picks its branch by the new value. For
        /// IsEditingTags, only true has a branch.
        /// </summary>
        void _searchViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(_viewModel.IsEditingTags) && _viewModel.IsEditingTags)
            {
                CloseMenuElments();

                // Attached only when tag editing starts, and removed first so repeated starts
                // leave one handler on EditTagsList.
                _viewModel.EditTagsList.CollectionChanged -= _searchViewModel_CollectionChanged;
                _viewModel.EditTagsList.CollectionChanged += _searchViewModel_CollectionChanged;
                bottomPanel.Visibility = ViewStates.Visible;
                _tagTextEdit.RequestFocus();
                // Forces the keyboard open for the tag field; the plain RequestFocus before it may
                // not show it.
                imm.ToggleSoftInput(ShowFlags.Forced, 0);
            }
            else if (e.PropertyName == nameof(_viewModel.IsInSearchMode))
            {
                if (!ViewModel.IsInSearchMode)
                {
                    SearchTextBox.ClearFocus();
                }

                // Re-applies the title length limit after the mode switch, using whatever
                // QuestionTitleMaxLength is now.
                SearchTextBox.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(ViewModel.QuestionTitleMaxLength) });

                Mvx.Resolve<BottomTabBarStatusManager>().OnStatusChanged(ViewModel.IsInSearchMode);
            }
            else if (e.PropertyName == nameof(_viewModel.AddButtonEnabled))
            {
                rightDrawable.SetColorFilter(_viewModel.AddButtonEnabled ? lightBlue : buttonDisabledColor, PorterDuff.Mode.SrcAtop);
                rightDrawable.Alpha = (int)(_viewModel.AddButtonEnabled ? lightBlue : buttonDisabledColor).A;
            }
            else if (e.PropertyName == nameof(_viewModel.IsEditingDesctiption) && !_viewModel.IsEditingDesctiption)
            {
                // Leaving description editing asks the editor to prepare its content. The result
                // arrives through ContentReady, which copies it into EditDescriptionText.
                _descriptionEditor.ClearSelection();
                _descriptionEditor.ClearFocus();
                _descriptionEditor.ContentReady -= DescriptionEditor_ContentReady;
                _descriptionEditor.ContentReady += DescriptionEditor_ContentReady;
                _descriptionEditor.PrepareEditorContent();
            }
            else if (e.PropertyName == nameof(_viewModel.IsEditingDesctiption) && _viewModel.IsEditingDesctiption)
            {
                // Entering description editing loads the current DescriptionText and the two
                // placeholder texts, focuses the editor, forces the keyboard open and hides the
                // add menu.
                _descriptionEditor.SetEditorContent(ViewModel.DescriptionText);
                _descriptionEditor.SetBottomPlaceholder(LocalisationManager.GetString("askNewQuestion_description_motivationText"));
                _descriptionEditor.SetToplaceholder(LocalisationManager.GetString("askNewQuestion_description_descriptionPlaceholder"));
                _descriptionEditor.RequestFocus();
                _descriptionEditor.ShouldFocus();
                imm.ToggleSoftInput(ShowFlags.Forced, 0);
                CloseMenuElments();
            }
            else if (e.PropertyName == nameof(_viewModel.DescriptionText))
            {
                // Refreshes the preview the same way as OnCreateView, whenever DescriptionText
                // changes.
                _descriptionTextView.SetText((_converter.Convert(
                        $" <div class='nxt-description'>{ViewModel.DescriptionPlaceholder}</div>", typeof(ICharSequence), null,
                        CultureInfo.CurrentCulture) as
                    ICharSequence).ToString()
                    .Replace("\n\n", "\n"), TextView.BufferType.Normal);
                _descriptionTextView.Ellipsize = TextUtils.TruncateAt.End;
            }
        }

        /// <summary>
        /// Reads the editor's content back once it is ready and hands it to the view model as
        /// EditDescriptionText.
        /// </summary>
        void DescriptionEditor_ContentReady(object sender, EventArgs e)
        {
            var content = _descriptionEditor.GetEditorContent();
            _viewModel.EditDescriptionText = content;
        }

        /// <summary>
        /// Returning to search mode tints the arrow light blue, whatever AddButtonEnabled is at
        /// that moment.
        /// </summary>
        void _searchViewModel_BackToSearchMode(object sender, EventArgs e)
        {
            rightDrawable.SetColorFilter(lightBlue, PorterDuff.Mode.SrcAtop);
        }
        
        void _searchViewModel_AddModeChanged(object sender, bool e)
        {
        }

        /// <summary>
        /// Shows the dimmed overlay and the bottom bar, and hides the keyboard.
        /// </summary>
        void _searchViewModel_OpenAddMenu(object sender, EventArgs e)
        {
            OpenMenuElements();
        }

        /// <summary>
        /// Closing the add menu also forces the keyboard back up for the search box's window.
        /// </summary>
        void _searchViewModel_CloseAddMenu(object sender, EventArgs e)
        {
            CloseMenuElments();
            imm.ToggleSoftInputFromWindow(SearchTextBox.WindowToken, ShowSoftInputFlags.Forced, 0);
        }

        /// <summary>
        /// Hides the overlay and bottom bar and shows the bottom panel; every editing mode and the
        /// close-menu event go through here.
        /// </summary>
        void CloseMenuElments()
        {
            shadowView.Visibility = ViewStates.Gone;
            bottomBar.Visibility = ViewStates.Gone;
            bottomPanel.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hiding the keyboard and clearing focus keeps the search box from taking input while the
        /// menu covers the screen.
        /// </summary>
        void OpenMenuElements()
        {
            shadowView.Visibility = ViewStates.Visible;
            bottomBar.Visibility = ViewStates.Visible;
            imm.HideSoftInputFromWindow(SearchTextBox.WindowToken, 0);
            SearchTextBox.ClearFocus();
        }

        /// <summary>
        /// Back arrow clears the query before collapsing, so StartAnimation(false) sees no text and
        /// leaves search mode. Only the up event of a tap acts, so one tap collapses once.
        /// </summary>
        void BackButton_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event.Action != MotionEventActions.Up)
                return;
            imm.HideSoftInputFromWindow(SearchTextBox.WindowToken, 0);
            _viewModel.SearchText = string.Empty;
            StartAnimation(false);
            SearchTextBox.ClearFocus();
        }

        /// <summary>
        /// Only gaining focus acts. Losing focus leaves the layout as it is; collapsing comes from
        /// the back arrow or the ExitFromSearchMode event.
        /// </summary>
        void SearchTextBox_FocusChange(object sender, View.FocusChangeEventArgs e)
        {

            if (e.HasFocus)
            {
                StartAnimation(true);
            }
        }

        /// <summary>
        /// Switches between the expanded and collapsed layouts and updates IsInSearchMode, then
        /// animates the change on mainLayout with a 500 ms AutoTransition.
        /// </summary>
        void StartAnimation(bool isFocused)
        {
            var transitionConfig = new Android.Support.Transitions.AutoTransition();
            transitionConfig.SetDuration(500);

            var density = Resources.DisplayMetrics.Density;
            if (isFocused)
            {
                LayoutToSearch();
                _viewModel.IsInSearchMode = true;
            }
            else
            {
                LayoutBackFromSearch(density);
                // Collapsing keeps search mode while a query remains: "abc" keeps it true, but
                // null or "" sets it false.
                _viewModel.IsInSearchMode = _viewModel.SearchText?.Any() == true;
            }

            Android.Support.Transitions.TransitionManager.BeginDelayedTransition(mainLayout, transitionConfig);
        }

        /// <summary>
        /// Expanded layout: white status bar and no margins on the search row, so it spans the full
        /// width of its parent.
        /// </summary>
        void LayoutToSearch()
        {
            ChangeStautsBarColor(Color.White);

            searchLayout.LayoutParameters = new RelativeLayout.LayoutParams(searchLayout.LayoutParameters)
            {
                TopMargin = 0,
                RightMargin = 0,
                LeftMargin = 0
            };
        }

        /// <summary>
        /// Collapsed layout: 32 dp top and 16 dp side margins, centred in the parent. At density
        /// 3.0 that is 96, 48 and 48 px.
        /// </summary>
        void LayoutBackFromSearch(float density)
        {
            ChangeStautsBarColor(Resources.GetColor(Resource.Color.backgroundColor));

            searchLayout.LayoutParameters = new RelativeLayout.LayoutParams(searchLayout.LayoutParameters)
            {
                TopMargin = (int)(32 * density),
                RightMargin = (int)(16 * density),
                LeftMargin = (int)(16 * density)
            };

            (searchLayout.LayoutParameters as RelativeLayout.LayoutParams).AddRule(LayoutRules.CenterInParent);
        }

        /// <summary>
        /// Status bar colour can only be set from Lollipop on; on earlier versions this does
        /// nothing.
        /// </summary>
        void ChangeStautsBarColor(Color color)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Activity.Window.SetStatusBarColor(color);
            }
        }

        /// <summary>
        /// On resume, the status bar colour is set again to match the current mode: white while
        /// searching, the background colour otherwise.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            ChangeStautsBarColor(ViewModel.IsInSearchMode ? Color.White : Resources.GetColor(Resource.Color.backgroundColor));
        }

        /// <summary>
        /// Consumes the back key and runs BackButtonCommand unless a question is being edited with
        /// no attachment, description or tag editor open. Only that case returns false, leaving the
        /// back key to the host. For example, editing a question with the tag editor open returns
        /// true.
        /// </summary>
        public bool BackPressed()
        {
            if (!ViewModel.IsEditingQuestion || ViewModel.IsEditingAttachments || ViewModel.IsEditingDesctiption || ViewModel.IsEditingTags)
            {
                ViewModel?.BackButtonCommand?.Execute();
                return true;
            }

            return false;
        }

        /// <summary>
        /// On detach, the tab bar manager is told that search mode is off, so it does not keep the
        /// search state once this fragment is gone.
        /// </summary>
        public override void OnDetach()
        {
            base.OnDetach();
            Mvx.Resolve<BottomTabBarStatusManager>().OnStatusChanged(false);
        }
        /// <summary>
        /// Returning false never consumes the touch, so the attachment chips still get normal touch
        /// handling.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            return false;
        }
    }
}
