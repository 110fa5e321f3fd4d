/*
 * Runs the screen for composing a question in three stages: a title page with a search results
 * list, an additional page for the description, attachments and tags, and a post mode. The view
 * model raises events such as ToDescriptionEditMode, ToTagEditMode, NavigateBackFromAdditionalPage
 * and ToPostMode. The activity answers them with horizontal slide animations or a 3D flip. User
 * input flows back into view model properties: EditDescriptionText, MentioningText,
 * IsUserMentioning and SelectedTagsSuggestion, and picked files go through SetPickedFile. The
 * mention popup is placed from the editor's cursor position, which is kept in _lastCursorPosition
 * so layout changes can place it again. OnCreate must run first, because every handler, adapter
 * and binding is wired there.
 */
using Android.App;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using Android.Animation;
using Android.Views.Animations;
using MvvmCross.Droid.Views;
using Velbedex.Core.ViewModels;
using Android.Graphics;
using Velbedex.Core.Models.LocalModels;
using Velbedex.Droid.Views.Controls;
using Java.IO;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Binding.BindingContext;
using Android.Views.InputMethods;
using Velbedex.Core.Managers.General;
using Java.Util;
using Com.OneSignal;
using Android.Text;
using Android.Support.V4.Content.Res;
using Velbedex.Droid.UiConverters;
using System.Globalization;
using MvvmCross.Binding.Droid.BindingContext;

namespace Velbedex.Droid.Views
{
    /// <summary>
    /// Locks the screen to portrait and uses a transparent theme, and the window is stretched to
    /// full size in OnCreate.
    /// </summary>
    [Activity(Label = "AskQuestionView", Theme = "@style/ThemeTransparent", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AskQuestionView : MvxActivity<AskQuestionViewModel>, View.IOnLayoutChangeListener
    {
        LinearLayout _searchView;
        LinearLayout _additionalView;
        RelativeLayout _bottomPannel;
        RelativeLayout _bottomAditionalPannel;
        EditText _searchEditText;
        EditText _tagSearchEditText;
        /// <summary>
        /// Screen width in pixels, used as the distance each page travels in the slide animations.
        /// </summary>
        int _displayWidth;
        InputMethodManager inputMethodManager;
        MvxListViewWithHeader _searchResultsListView;
        RelativeLayout _headerLayout;
        ClickableCollectionLayout _tagGroup;
        ClickableCollectionLayout _fileGroup;
        AdvancedTagControl _attachmentsCollection;
        AdvancedTagControl _tagsCollection;
        TextView _charactersCountText;
        TextView _tagsCountTextView;
        Typeface _mediumTypeFace;
        Typeface _regularTypeFace;
        EditorWebView _descriptionEditor;
        TextView _descriptionTextView;
        HtmlToFormattedStringValueConverter _converter;
        ClickableItemsLinearLayout _mentionedUsersList;
        ClickableItemsLinearLayout _autocompleteTagList;
        Button _nextButton;
        ImageView _uploadImage;
        ScrollView _mentionedUsersScrollView;
        RelativeLayout _rootLayout;

        /// <summary>
        /// Pixels per density-independent unit, used to scale the editor's cursor position and the
        /// flip camera distance.
        /// </summary>
        float _density;
        /// <summary>
        /// Cursor position saved by the mention handler, so the root layout-change handler can
        /// place the mention list again after the keyboard resizes the screen.
        /// </summary>
        int _lastCursorPosition;
        Android.Net.Uri capturedImageUri;

        /// <summary>
        /// The accelerate and decelerate interpolators drive the two halves of FlipView, and the
        /// linear one drives the slide animations.
        /// </summary>
        IInterpolator accelerator = new AccelerateInterpolator ();
        IInterpolator decelerator = new DecelerateInterpolator ();
        IInterpolator linear = new LinearInterpolator();

        const int CameraIntentRequestCode = 100;
        const int PhotosIntentRequestCode = 200;
        /// <summary>
        /// This is the code UploadImageClicked starts the picker with, and the one OnActivityResult
        /// matches.
        /// </summary>
        const int FilePickerRequestCode = 1;

        /// <summary>
        /// Runs base.OnCreate before anything touches ViewModel, then inflates the layout with
        /// binding support. It looks up the views, wires the view model events, and applies the
        /// bindings.
        /// </summary>
        protected override void OnCreate (Android.OS.Bundle bundle)
        {
            base.OnCreate (bundle);
            var view = this.BindingInflate(Resource.Layout.activity_ask_new_question, null);
            SetContentView (view);
            _searchView = view.FindViewById<LinearLayout>(Resource.Id.rootSearchViewLayout);
            _bottomPannel = view.FindViewById<RelativeLayout>(Resource.Id.nextRelativeLayout);
            _searchEditText = view.FindViewById<EditText> (Resource.Id.searchEditText);
            _additionalView = view.FindViewById<LinearLayout> (Resource.Id.additionalMainView);
            _bottomAditionalPannel = view.FindViewById<RelativeLayout> (Resource.Id.tagAdditonalRelativeLayout);
            _tagSearchEditText = view.FindViewById<EditText> (Resource.Id.tagSearchEditText);
            _searchResultsListView = view.FindViewById<MvxListViewWithHeader>(Resource.Id.listViewSearchIdea);
            _headerLayout = view.FindViewById<RelativeLayout> (Resource.Id.headerRelativeLayout);
            _fileGroup = view.FindViewById<ClickableCollectionLayout>(Resource.Id.AttachmentCollection);
            _attachmentsCollection = view.FindViewById<AdvancedTagControl>(Resource.Id.AttachmentAdvancedCollection);
            _tagsCollection = view.FindViewById<AdvancedTagControl>(Resource.Id.TagsAdvancedCollection);
            _tagGroup = view.FindViewById<ClickableCollectionLayout> (Resource.Id.TagsCollection);
            _charactersCountText = view.FindViewById<TextView> (Resource.Id.charactersCountLabel);
            _tagsCountTextView = view.FindViewById<TextView> (Resource.Id.addedTagsCountLabel);
            _descriptionEditor = view.FindViewById<EditorWebView>(Resource.Id.webViewForDescription);
            _mentionedUsersList = view.FindViewById<ClickableItemsLinearLayout>(Resource.Id.usersMentionSuggestsRelativeLayout);
            _nextButton = view.FindViewById<Button>(Resource.Id.nextButton);
            _mentionedUsersScrollView = view.FindViewById<ScrollView>(Resource.Id.usersMentionSuggestsScrollView);
            _autocompleteTagList = view.FindViewById<ClickableItemsLinearLayout>(Resource.Id.tagsSuggestionsScrollView);
            _rootLayout = view.FindViewById<RelativeLayout> (Resource.Id.rootLayout);
            _tagSearchEditText.Hint = LocalisationManager.GetString ("askNewQuestion_tags_tagsPlaceholder");
            view.FindViewById<Button>(Resource.Id.cancelButton).Text = LocalisationManager.GetString("cancelButton_title");
            view.FindViewById<Button> (Resource.Id.addTagDoneButton).Text = LocalisationManager.GetString("askNewQuestion_tag_doneButton");
            _density = Resources.DisplayMetrics.Density;
            var statusBarHeight = 0;
            var resourceId = Resources.GetIdentifier("status_bar_height", "dimen", "android");

            if (resourceId > 0)
            {
                statusBarHeight = Resources.GetDimensionPixelSize(resourceId);
            }

            var heightDiff = Resources.DisplayMetrics.HeightPixels;

            // While the user is mentioning in the description editor, each root layout pass
            // repeats the placement done in WebViewEditor_MentioningUser, using the saved
            // _lastCursorPosition instead of the live cursor.
            _rootLayout.LayoutChange += (sender, e) =>
            {
                if (ViewModel.IsEditingDescription && ViewModel.IsUserMentioning)
                {
                    var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    if (_lastCursorPosition * _density - _descriptionEditor.ScrollY > _descriptionEditor.Height / 2)
                        layoutParams.SetMargins(0, 0, 0, (int)(_descriptionEditor.Height - (_lastCursorPosition * _density - _descriptionEditor.ScrollY)));
                    else
                        layoutParams.SetMargins(0, (int)(_lastCursorPosition * _density - _descriptionEditor.ScrollY + 37), 0, 0);

                    _mentionedUsersScrollView.LayoutParameters = layoutParams;
                }

            };

            // Moves the cursor to the end of any title text already present.
            _searchEditText.SetSelection(_searchEditText.Text.Length);
            _searchEditText.Hint = LocalisationManager.GetString ("search_textField_placeholder");
            // The length filter stops input at QuestionTitleMaxLength, so the equality check in
            // SearchTextChanged is reached exactly when the title is full.
            _searchEditText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(ViewModel.QuestionTitleMaxLength) });
            _descriptionEditor.SetPlaceholder(LocalisationManager.GetString ("askNewQuestion_description_descriptionPlaceholder"));
            // Detaching before attaching leaves exactly one subscription of this handler on the
            // editor.
            _descriptionEditor.MentioningUser -= WebViewEditor_MentioningUser;
            _descriptionEditor.MentioningUser += WebViewEditor_MentioningUser;
            _searchEditText.TextChanged += SearchTextChanged;
            _searchEditText.AfterTextChanged += _searchEditText_AfterTextChanged;
            // These adapters show the editable file and tag lists with a cancel action per item;
            // their sources and commands are bound further down.
            var fileAdapter = new AdapterToCancelAttachment(BindingContext as IMvxAndroidBindingContext);
            fileAdapter.ItemTemplateId = Resource.Layout.xfile_item;
            _fileGroup.Adapter = fileAdapter;

            var adapter = new AdapterToCancelTag(BindingContext as IMvxAndroidBindingContext);
            adapter.ItemTemplateId = Resource.Layout.cell_edit_tag_question;
            _tagGroup.Adapter = adapter;

            (_mentionedUsersList.Adapter as AdapterWithSwipeToEdit).CanEditRowDelegate = (i) =>
            {
                return false;
            };
            (_autocompleteTagList.Adapter as AdapterWithSwipeToEdit).CanEditRowDelegate = (i) =>
            {
                return false;
            };

            // A tapped tag suggestion is passed to the view model as a plain string.
            _autocompleteTagList.ItemClick = new MvvmCross.Core.ViewModels.MvxCommand<string>((s) =>
            {
                ViewModel.SelectedTagsSuggestion = s;
            });

            // The attachment chip row asks these callbacks for each chip's width and view, and for
            // a trailing "+N" chip when items do not fit in MaxRowsCount rows.
            _attachmentsCollection.GetViewSizeForIndex = AttachmentCollectionGetItemSize;
            _attachmentsCollection.GetViewForIndex = AttachmentCollectionGetView;
            _attachmentsCollection.GetLastItemSize = AttachmentGetLastItemSize;
            _attachmentsCollection.GetLastItemView = AttachmentGetLastItemView;
            _attachmentsCollection.MaxRowsCount = 10;

            _tagsCollection.GetViewSizeForIndex = TagCollectionGetItemSize;
            _tagsCollection.GetViewForIndex = TagCollectionGetView;
            _tagsCollection.GetLastItemSize = GetLastItemSize;
            _tagsCollection.GetLastItemView = GetLastItemView;
            _tagsCollection.MaxRowsCount = 10;

            ViewModel.ToDescriptionEditMode += (sender, e) => {
                NavigateToAdditionalView();
            };

            ViewModel.ToAttachmentEditMode += (sender, e) => {
                NavigateToAdditionalView(true);
            };

            // The collection handler is detached and attached again each time tag editing starts,
            // so the count label has one subscription. The keyboard opens after the slide only
            // when IsAddTagEnabled is true.
            ViewModel.ToTagEditMode += (sender, e) => {
                ViewModel.EditTagsList.CollectionChanged -= EditTagList_CollectionChanged;
                ViewModel.EditTagsList.CollectionChanged += EditTagList_CollectionChanged;
                NavigateToAdditionalView(false, ViewModel.IsAddTagEnabled);
            };

            ViewModel.NavigateBackFromAdditionalPage += (sender, e) =>
            {
                NavigateFromAdditionalPage();
            };

            ViewModel.ToPostMode += (sender, e) =>
            {
                FlipView();
            };

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.UserMentioned += ViewModel_UserMentioned;

            var cancelEditDescriptionButton = view.FindViewById<ImageView>(Resource.Id.cancelImageView);
            _uploadImage = view.FindViewById<ImageView>(Resource.Id.UploadFile);
            var addTagButton = view.FindViewById<ImageView>(Resource.Id.tickImageView);

            // Tints the cancel icon black and the upload and add-tag icons with the accent colour.
            cancelEditDescriptionButton.SetColorFilter(Color.Black, PorterDuff.Mode.SrcAtop);
            _uploadImage.SetColorFilter(MainView.AccentColor, PorterDuff.Mode.SrcAtop);
            _uploadImage.Click += UploadImageClicked;
            addTagButton.SetColorFilter(MainView.AccentColor, PorterDuff.Mode.SrcAtop);

            inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
            _displayWidth = Resources.DisplayMetrics.WidthPixels;

            Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            // A large camera distance keeps the rotationY flip in FlipView from looking strongly
            // distorted; it scales with density, for example 16000 at density 2.
            _searchView.SetCameraDistance(8000 * _density);
            _bottomPannel.SetCameraDistance(8000 * _density);

            // Binds the cancel-enabled adapters to the editable lists and remove commands, and
            // binds the chip rows to Files and Tags; nothing takes effect until Apply.
            var bindingSet = this.CreateBindingSet<AskQuestionView, AskQuestionViewModel>();

            bindingSet.Bind(fileAdapter).For(v => v.ItemsSource).To(vm => vm.EditFilesList);
            bindingSet.Bind(fileAdapter).For(v => v.CancelAttachmentCommand).To(vm => vm.RemoveFileCommand);
            bindingSet.Bind(adapter).For(v => v.ItemsSource).To(vm => vm.EditTagsList);
            bindingSet.Bind(adapter).For(v => v.CancelTagCommand).To(vm => vm.RemoveTagCommand);

            bindingSet.Bind(_attachmentsCollection).For(v => v.ItemsSource).To(vm => vm.Files);
            bindingSet.Bind(_tagsCollection).For(v => v.ItemsSource).To(vm => vm.Tags);

            bindingSet.Apply();

            // The summary label and converter must be assigned before SetAdditionalInformationText
            // runs below.
            _descriptionTextView = view.FindViewById<TextView>(Resource.Id.addDescrotionAditionalLabel);
            _converter = new HtmlToFormattedStringValueConverter();

            // The medium and regular faces are the two styles ChangeCountLabelTextStyle switches
            // between.
            _mediumTypeFace = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Roboto-Medium.ttf");
            _regularTypeFace = Typeface.CreateFromAsset(ApplicationContext.Assets, "Fonts/Roboto-Regular.ttf");

            SetAdditionalInformationText();
            // Registers this activity so OnLayoutChange can resize the search results list after
            // every layout pass.
            view.AddOnLayoutChangeListener(this);
        }

        /// <summary>
        /// Handles only a successful file picker result. It reads the path from the FILE_PATH extra
        /// and, if the file exists, opens a read stream and hands the name, path and stream to the
        /// view model. A path that does not exist is ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok && requestCode == FilePickerRequestCode)
            {
                var path = data.GetStringExtra("FILE_PATH");
                if (System.IO.File.Exists(path)) {
                    var fileName = System.IO.Path.GetFileName(path);
                    var fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    ViewModel.SetPickedFile(fileName, path, fileStream);
                }
            }
        }

        /// <summary>
        /// Opens the picker activity; the chosen file comes back through OnActivityResult under
        /// FilePickerRequestCode.
        /// </summary>
        async void UploadImageClicked(object sender, EventArgs e) {
            StartActivityForResult(typeof(AttachImageActivity), FilePickerRequestCode);
        }

        /// <summary>
        /// Called after PrepareEditorContent finishes; it copies the editor's content into
        /// EditDescriptionText.
        /// </summary>
        void DescriptionEditor_ContentReady(object sender, EventArgs e)
        {
		var descriptionText = _descriptionEditor.GetEditorContent();
            ViewModel.EditDescriptionText = descriptionText;
        }

        /// <summary>
        /// The editor reports the text typed for the current mention. Positioning is posted to the
        /// UI thread, and the text decides whether mentioning is still active.
        /// </summary>
        void WebViewEditor_MentioningUser(object sender, string e)
        {
            RunOnUiThread(() =>
            {
                var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                _lastCursorPosition = _descriptionEditor.CursorPosition;
                // If the cursor sits in the lower half of the editor, the list is anchored above
                // it with a bottom margin, otherwise below it with a top margin. For example, with
                // density 2, cursor 300, ScrollY 100 and height 800: 600-100=500 is over 400, so
                // the bottom margin is 800-500=300. With cursor 100 the value is 100, so the top
                // margin is 100+37=137.
                if (_descriptionEditor.CursorPosition * _density - _descriptionEditor.ScrollY > _descriptionEditor.Height/2)
                    layoutParams.SetMargins(0, 0, 0, (int)(_descriptionEditor.Height- (_descriptionEditor.CursorPosition * _density - _descriptionEditor.ScrollY)));
                else
                layoutParams.SetMargins(0, (int)(_descriptionEditor.CursorPosition * _density - _descriptionEditor.ScrollY + 37), 0, 0);

                _mentionedUsersScrollView.LayoutParameters = layoutParams;
            });
            // Non-breaking spaces become plain spaces, so the space check below ends the mention
            // for them too. While mentioning, editor scrolling is turned off and MentioningText
            // carries the text; otherwise it is cleared to null.
            e = e.Replace('\u00A0',' ');
            ViewModel.IsUserMentioning = !e.Contains(' ');
            _descriptionEditor.SetScrollEnabled(!ViewModel.IsUserMentioning);
            ViewModel.MentioningText = ViewModel.IsUserMentioning ? e : null;
        }

        /// <summary>
        /// Inserts the user chosen in the view model into the editor as a mention.
        /// </summary>
        void ViewModel_UserMentioned(object sender, Core.Models.UserModel e)
        {
            _descriptionEditor.ApplyMention(e.Username, e.Id);
        }

        /// <summary>
        /// Entering description editing loads DescriptionText into the editor, focuses it and
        /// forces the keyboard open. Leaving clears selection and focus, then asks the editor for
        /// its content; the result arrives later through ContentReady.
        /// </summary>
        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEditingDescription")
            {
                if (ViewModel.IsEditingDescription)
                {
                    _descriptionEditor.SetEditorContent(ViewModel.DescriptionText);
                    _descriptionEditor.RequestFocus();
                    _descriptionEditor.ShouldFocus();
                    inputMethodManager.ToggleSoftInput(ShowFlags.Forced, 0);
                }
                else
                {
                    _descriptionEditor.ClearSelection();
                    _descriptionEditor.ClearFocus();
                    _descriptionEditor.ContentReady -= DescriptionEditor_ContentReady;
                    _descriptionEditor.ContentReady += DescriptionEditor_ContentReady;
                    _descriptionEditor.PrepareEditorContent();
                }
            }
	
	    // In post mode the next button is white when posting is allowed, otherwise black at alpha
	    // 66 out of 255.
	    if (e.PropertyName == "CanPostQuestion" && ViewModel.IsInPostMode)
            {
                _nextButton.SetTextColor(ViewModel.CanPostQuestion ? Color.White : Color.Argb(66, 0, 0, 0));
            }

            if (e.PropertyName == "DescriptionText") {
                SetAdditionalInformationText();
            }

        }

        /// <summary>
        /// When DescriptionText is non-empty, wraps DescriptionPlaceholder in a div and runs it
        /// through the HTML converter. It collapses double line breaks and ellipsizes the end; an
        /// empty description clears the label.
        /// </summary>
        void SetAdditionalInformationText() {
            if (!string.IsNullOrEmpty(ViewModel.DescriptionText)) {
                _descriptionTextView.SetText((_converter.Convert(string.Format(" <div class='nxt-description'>{0}</div>", ViewModel.DescriptionPlaceholder), typeof(Java.Lang.ICharSequence), null, CultureInfo.CurrentCulture) as Java.Lang.ICharSequence).ToString().Replace("\n\n", "\n"), TextView.BufferType.Normal);
                _descriptionTextView.Ellipsize = TextUtils.TruncateAt.End;
            }
            else
            {
                _descriptionTextView.Text = String.Empty;
            }
        }

        /// <summary>
        /// Strips line breaks and halves runs of double spaces. Setting Text raises this event
        /// again, so longer runs shrink step by step: four spaces become two, then one. The next
        /// pass finds nothing and stops.
        /// </summary>
        void _searchEditText_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            if (_searchEditText.Text.Contains(Environment.NewLine) || _searchEditText.Text.Contains("  ")) {
                _searchEditText.Text = _searchEditText.Text.Replace(Environment.NewLine, string.Empty).Replace("  ", " ");
            }
        }

        /// <summary>
        /// Highlights the title counter only when the length equals the maximum.
        /// </summary>
        void SearchTextChanged(object sender, EventArgs e)
        {
            ChangeCountLabelTextStyle(_charactersCountText, _searchEditText.Text.Length == ViewModel.QuestionTitleMaxLength);
        }

        void EditTagList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The counter turns red at exactly MaxTagsCount tags.
            ChangeCountLabelTextStyle(_tagsCountTextView, ViewModel.EditTagsList.Count == Core.Helpers.Constants.MaxTagsCount);
        }

        /// <summary>
        /// At the limit the label uses the medium face, red and full opacity; otherwise the regular
        /// face, black and 54% opacity.
        /// </summary>
        void ChangeCountLabelTextStyle(TextView view, bool isMaxCount) {
            if (isMaxCount)
            {
                view.SetTypeface(_mediumTypeFace, TypefaceStyle.Normal);
                view.SetTextColor(Color.Rgb(249, 57, 67));
                view.Alpha = 1;
            }
            else
            {
                view.SetTypeface(_regularTypeFace, TypefaceStyle.Normal);
                view.SetTextColor(Color.Black);
                view.Alpha = 0.54f;
            }
        }

        /// <summary>
        /// Slides the additional page and its bottom panel out to the right, while the search page
        /// and its panel come back from the left.
        /// </summary>
        void NavigateFromAdditionalPage() {
            CreateSwipeNavigationAnimation(_additionalView, _searchView, true).Start();
            CreateSwipeNavigationAnimation(_bottomAditionalPannel, _bottomPannel, true).Start();
        }

        /// <summary>
        /// Optionally hides the keyboard first, then slides both page pairs to the left. After the
        /// bottom panel animation ends, it optionally forces the keyboard open and redraws the tag
        /// group.
        /// </summary>
        void NavigateToAdditionalView(bool needCloseKeyboard = false, bool needOpenKEyboard = false) {

            if (needCloseKeyboard)
            {
                View view = this.FindViewById(Android.Resource.Id.Content);
                if (view != null)
                {
                    inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
                }
            }
            var animationOne = CreateSwipeNavigationAnimation(_searchView, _additionalView);
            var animationTwo = CreateSwipeNavigationAnimation(_bottomPannel, _bottomAditionalPannel);
            animationTwo.AddListener(new CustomAnimationListener
            {
                AnimationFinished = () =>
                {
                    if (needOpenKEyboard)
                    {
                        inputMethodManager.ToggleSoftInput(ShowFlags.Forced, 0);
                        _tagGroup.Invalidate();
                    }
                }
            });
            animationOne.Start();
            animationTwo.Start();
        }

        /// <summary>
        /// Builds, but does not start, a 250 ms linear slide. With width W=1080 going forward, the
        /// old view moves 0 to -1080 and the new one 1080 to 0; going back, the old view moves 0 to
        /// 1080 and the new one -1080 to 0. The old view is set to Gone when its animation ends.
        /// </summary>
        AnimatorSet CreateSwipeNavigationAnimation(View viewToDisappear, View viewToAppear, bool isBackAnimation = false)
        {
            var disappearAnimator = ObjectAnimator.OfFloat(viewToDisappear, "translationX", 0, isBackAnimation ? _displayWidth : -_displayWidth);
            disappearAnimator.SetDuration(250);
            disappearAnimator.SetInterpolator(linear);
            disappearAnimator.AddListener(new CustomAnimationListener
            {
                AnimationFinished = () => {
                    viewToDisappear.Visibility = ViewStates.Gone;
                }
            });

            // The appearing view is placed off screen and made visible before the animation
            // starts, so it never shows at its final position early.
            viewToAppear.TranslationX = _displayWidth;
            viewToAppear.Visibility = ViewStates.Visible;

            var appearAnimator = ObjectAnimator.OfFloat(viewToAppear, "translationX", isBackAnimation ? -_displayWidth : _displayWidth, 0);
            appearAnimator.SetDuration(250);
            appearAnimator.SetInterpolator(linear);

            var animatorSet = new AnimatorSet();

            animatorSet.PlayTogether(disappearAnimator, appearAnimator);

            return animatorSet;
        }

        /// <summary>
        /// Rotates the search page edge-on over 500 ms and switches IsInPostMode there, while the
        /// content is invisible. It then rotates the page back from -90 to 0 degrees. The bottom
        /// panel stays hidden for the whole flip and reappears when the second half ends.
        /// </summary>
        void FlipView() {
            ObjectAnimator visToInvis = ObjectAnimator.OfFloat(_searchView, "rotationY", 0f, 90f);
            visToInvis.SetDuration(500);
            visToInvis.SetInterpolator(accelerator);
            ObjectAnimator invisToVis = ObjectAnimator.OfFloat(_searchView, "rotationY", -90f, 0f);
            invisToVis.SetDuration(500);
            invisToVis.SetInterpolator(decelerator);

            invisToVis.AddListener(new CustomAnimationListener
            {
                AnimationFinished = () =>
                {
                    _bottomPannel.Visibility = ViewStates.Visible;
                }
            });

            visToInvis.AddListener(new CustomAnimationListener
            {
                AnimationFinished = () =>
                {
                    ViewModel.IsInPostMode = true;
                    invisToVis.Start();
                }
            });

            _bottomPannel.Visibility = ViewStates.Gone;
            visToInvis.Start();
        }

        #region AttachmentsCollection

        /// <summary>
        /// The overflow chip shows how many files are not shown; for example, 12 files with 9
        /// visible gives "+3".
        /// </summary>
        View  AttachmentGetLastItemView()
        {
            var result = this.BindingInflate(Resource.Layout.attachment_tag, null);
            result.FindViewById<TextView>(Resource.Id.TagContentTextView).Text = $"+{ViewModel.Files.Count - _attachmentsCollection.VisibleItemsCount}";
            result.FindViewById<TextView>(Resource.Id.TagContentTextView).Alpha = 1f;
            return result;
        }

        /// <summary>
        /// The attachment overflow chip has the same width as the tag overflow chip.
        /// </summary>
        int AttachmentGetLastItemSize()
        {
            return GetLastItemSize();
        }

        View AttachmentCollectionGetView(int index) {
            var result = this.BindingInflate(Resource.Layout.attachment_tag, null);
            result.FindViewById<TextView>(Resource.Id.TagContentTextView).Text = ViewModel.Files[index].ShortName;
            return result;
        }

        /// <summary>
        /// Chip width is the measured text width plus 32 dp of padding; at density 2, text
        /// measuring 80 px gives 80+64=144.
        /// </summary>
        int AttachmentCollectionGetItemSize(int index) {
            return (int) CalculateWidth(ViewModel.Files [index].ShortName, "Roboto-Regular", 14) + (int)(32 * this.Resources.DisplayMetrics.Density);
        }

        #endregion

        #region TagCollection
        int GetLastItemSize()
        {
            // The overflow chip is sized for the text "+10".
            return (int)CalculateWidth("+10", "Roboto-Regular", 14) + (int)(32 * this.Resources.DisplayMetrics.Density);
        }
        int TagCollectionGetItemSize(int index)
        {
            return (int)CalculateWidth(ViewModel.Tags[index].DisplayText, "Roboto-Regular", 14) + (int)(32 * this.Resources.DisplayMetrics.Density);
        }

        View TagCollectionGetView(int index)
        {
            var result = this.BindingInflate(Resource.Layout.tag_item, null);
            result.FindViewById<TextView>(Resource.Id.titleTextView).Text = ViewModel.Tags[index].DisplayText;
            return result;
        }

        View GetLastItemView()
        {
            var result = this.BindingInflate(Resource.Layout.tag_item, null);
            // Overflow count for tags, computed the same way as for attachments.
            result.FindViewById<TextView>(Resource.Id.titleTextView).Text = $"+{ViewModel.Tags.Count - _tagsCollection.VisibleItemsCount}";
            result.FindViewById<TextView>(Resource.Id.titleTextView).Alpha = 1f;
            return result;
        }
        #endregion

        /// <summary>
        /// Measures text with a new TextView's paint at the given size and returns the width of the
        /// text's bounding box in pixels. Null or empty text returns 0 without measuring.
        /// </summary>
        public double CalculateWidth(string text, string fontFamilly, double fontSize)
        {
            Rect bounds = new Rect();
            var textView = new TextView(this);
            textView.TextSize = (float)fontSize;
            if (string.IsNullOrEmpty(text)) {
                return 0;
            }
            textView.Paint.GetTextBounds(text, 0, text.Length, bounds);

            return bounds.Width();
        }

        /// <summary>
        /// Runs only while the results list is visible. It gives the list the height left in the
        /// search page after the title field, header and bottom panel, for example
        /// 1800-150-200-120=1330. It requests a new layout only when that height changes, so
        /// repeated passes stop.
        /// </summary>
        public void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            if (_searchResultsListView.Visibility != ViewStates.Visible)
                return;

            var oldHeight = _searchResultsListView.LayoutParameters.Height;
            _searchResultsListView.LayoutParameters.Height = _searchView.Height - _searchEditText.Height - _headerLayout.Height - _bottomPannel.Height;

            if (_searchResultsListView.LayoutParameters.Height != oldHeight)
                _searchResultsListView.RequestLayout();
        }

        /// <summary>
        /// Animation listener that invokes an optional callback when an animation ends; a null
        /// callback is skipped.
        /// </summary>
        class CustomAnimationListener : AnimatorListenerAdapter
        {
            public Action AnimationFinished;

            public override void OnAnimationEnd(Animator animation)
            {
                base.OnAnimationEnd(animation);
                if (AnimationFinished != null)
                    AnimationFinished();
            }
        }
    }
}
