/*
 * Hosts a rich-text editor page, loaded from the app assets into a WebView, and controls it by
 * evaluating JavaScript. While isFinished is false, setting the content, top placeholder or focus
 * only stores the request in a field. PageFinished sets isFinished, replays those stored requests
 * and applies the placeholder. Reading content is asynchronous: PrepareEditorContent asks the page
 * for its HTML, and the callback stores the result and raises ContentReady; only after that does
 * GetEditorContent return the new value. A MentioningJsInterface built with this view is
 * registered under the name Mention, OnMentioningUser raises MentioningUser with a query, and
 * ApplyMention sends the chosen user back to the page.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Webkit;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Java.Util;
using Android.Runtime;
using MvvmCross.Platform;
using Velbedex.Core.Contracts.Managers;

namespace Velbedex.Droid.Views.Controls
{
    public class EditorWebView : WebView
    {
        public EditorWebView(Context context) : base(context)
        {
            Init();
        }

        public EditorWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public EditorWebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public EditorWebView(Context context, IAttributeSet attrs, int defStyleAttr, bool privateBrowsing) : base(context, attrs, defStyleAttr, privateBrowsing)
        {
            Init();
        }

        public EditorWebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected EditorWebView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        /// <summary>
        /// Init reads this during construction, so an override in a subclass decides which page
        /// loads from the start.
        /// </summary>
        protected virtual string EditorUrl => "file:///android_asset/Editor.html";

        public int CursorPosition { get; internal set; }
        void Init()
        {
            this.SetScrollContainer(false);
            Settings.JavaScriptEnabled = true;
            AddJavascriptInterface(new MentioningJsInterface(this), "Mention");
            Settings.DomStorageEnabled = true;
            Settings.LoadsImagesAutomatically = true;
            SetWebChromeClient(new WebChromeClient());
            LoadUrl(EditorUrl);
            // The token and short base URL are handed to the client once, here, so later changes
            // to the settings reach only views created afterwards.
            var settingsManager = Mvx.Resolve<ISettingsManager>();
            SetWebViewClient(new EditorWebViewClient(settingsManager.Token, settingsManager.ShortBaseUrl));
        }

        /// <summary>
        /// Escapes backslashes first, then single quotes and line breaks, so the value fits inside a
        /// single-quoted JS literal; for example, a'b becomes a\'b. Null stays null.
        /// </summary>
        private static string EscapeForJs(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        public void ApplyMention(string username, int userId)
        {
            // The username is escaped into a quoted JS string, while userId is inserted as a bare
            // number.
            this.EvaluateJavascript($"applyMention('{EscapeForJs(username)}',{userId})", null);
        }

        internal void OnMentioningUser(String query)
        {
            MentioningUser?.Invoke(this, query);
        }

        public event EventHandler<String> MentioningUser;

        private string _placeholder = string.Empty;

        public void SetPlaceholder(string placeholder)
        {
            // The placeholder is always stored because PageFinished applies the stored value.
            // Before the page is ready, storing it is the only effect.
            _placeholder = placeholder;
            if (isFinished)
                this.EvaluateJavascript($"$('#editor').data('froala.editor').opts.placeholderText = '{EscapeForJs(_placeholder)}';$('#editor').froalaEditor('placeholder.refresh');", null);
        }

        public void SetBottomPlaceholder(string placeholderText)
        {
            this.EvaluateJavascript($"addBottomPlaceholder('{EscapeForJs(placeholderText)}')", null);
        }
            
        private string _topPlaceholder = string.Empty;

        public void SetToplaceholder(string placeholderText)
        {
            // Before the page is ready the text is stored and applied once by PageFinished; after
            // that it is sent at once and not stored.
            if (isFinished)
                this.EvaluateJavascript($"addTopPlaceholder('{EscapeForJs(placeholderText)}')", null);
            else
                _topPlaceholder = placeholderText;
        }

        bool _shouldFocus;

        public void ShouldFocus()
        {
            // Works like the top placeholder: a request made before the page loads sets a flag,
            // which PageFinished acts on and then clears.
            if (isFinished)
                this.EvaluateJavascript($"$('#editor').froalaEditor('events.focus');", null);
            else
                _shouldFocus = true;
        }

        bool _isScrollEnabled = true;

        public void SetScrollEnabled(bool enabled)
        {
            // Affects only move events in the two touch overrides below; taps and other actions
            // still reach the base WebView.
            _isScrollEnabled = enabled;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // With scrolling disabled, a move is reported as not handled, so the WebView does not
            // scroll on it.
            if (e.Action == MotionEventActions.Move)
                return _isScrollEnabled && base.OnTouchEvent(e);
            else
                return base.OnTouchEvent(e);
        }
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // With scrolling disabled this returns false for moves, so this view does not
            // intercept them.
            if (ev.Action == MotionEventActions.Move)
                return _isScrollEnabled && base.OnInterceptTouchEvent(ev);
            else
                return base.OnInterceptTouchEvent(ev);
        }

        public string GetEditorContent()
        {
            // Returns the HTML from the last finished PrepareEditorContent, or null if none has
            // finished yet.
            return _content;
        }

        private string _content;
        public event EventHandler ContentReady;

        /// <summary>
        /// The callback stores the returned HTML, which arrives JSON-encoded, in _content and then
        /// raises ContentReady.
        /// </summary>
        public  void PrepareEditorContent()
        {
            var callback = new ValueCallback() {Callback = obj => {
                // EvaluateJavascript returns its result as JSON, so a string arrives quoted and
                // escaped. Wrapping it in brackets and reading element 0 of the JSON array decodes
                // it, turning "<p>a<\/p>" into <p>a</p>.
                _content = new Org.Json.JSONArray($"[{obj}]").GetString(0);
                ContentReady?.Invoke(this, EventArgs.Empty);
            }};

            this.EvaluateJavascript(@"$('#editor').froalaEditor('html.get')", callback);
        }

        private class ValueCallback : Java.Lang.Object, IValueCallback
        {
            public EditorWebView.Callback Callback { get; set; }
            public void OnReceiveValue(Java.Lang.Object value)
            {
                Callback(value);
            }
        }
        /// <summary>
        /// Signature of the lambda that ValueCallback passes the JavaScript result to.
        /// </summary>
        public delegate void Callback(Java.Lang.Object obj);

        /// <summary>
        /// Content waiting for the page to finish loading, already rewritten and escaped by
        /// SetEditorContent.
        /// </summary>
        string contentToSet;

        public void SetEditorContent(string content)
        {
            var settingsManager = Mvx.Resolve<ISettingsManager>();
            string host = "";

            if (settingsManager != null)
            {
                host = settingsManager.ShortBaseUrl;
            }

            if (!string.IsNullOrWhiteSpace(content))
            {
                // Protocol-relative image sources become https first. The order matters: run the
                // other way round, src="// would match the next replace and get the host put in
                // front of it.
                content = content.Replace("src=\"//", "src=\"https://");
                // Root-relative sources get the short base URL in front. The leading slash is
                // consumed, so src="/img/a.png" becomes src=" then host then img/a.png, and host
                // must end with its own slash.
                content = content.Replace("src=\"/", "src=\"" + host);
                content = EscapeForJs(content);

            }
            else
            {
                // Null or whitespace content becomes empty. Before load that stores an empty
                // string, which PageFinished skips; after load it sets empty HTML.
                content = string.Empty;
            }
            if (!isFinished)
            {
                contentToSet = content;
                return;
            }

            this.EvaluateJavascript($"$('#editor').froalaEditor('html.set','{content}');", null);
            // Clearing the stored value stops PageFinished from replaying an older deferred value.
            contentToSet = string.Empty;
            
        }

        bool isFinished;

        internal void PageFinished()
        {
            // Set before the replay, so from here on the setters send straight to the page.
            isFinished = true;  
            if (!string.IsNullOrEmpty(contentToSet))
            {
                this.EvaluateJavascript($"$('#editor').froalaEditor('html.set','{contentToSet}');", null);
                contentToSet = string.Empty;
            }
            // The placeholder is applied on every call, even when it is empty, because
            // _placeholder is kept rather than cleared.
            this.EvaluateJavascript($"$('#editor').data('froala.editor').opts.placeholderText = '{EscapeForJs(_placeholder)}';$('#editor').froalaEditor('placeholder.refresh');", null);

            if (!string.IsNullOrEmpty(_topPlaceholder))
            {
                this.EvaluateJavascript($"addTopPlaceholder('{EscapeForJs(_topPlaceholder)}')", null);
                _topPlaceholder = string.Empty;
            }

            if (_shouldFocus)
            {
                this.EvaluateJavascript($"$('#editor').froalaEditor('events.focus');", null);
                _shouldFocus = false;
            }
        }

        internal void ClearSelection()
        {
            // Clears the editor's text selection inside the page.
            this.EvaluateJavascript($"$('#editor').froalaEditor('selection.clear')", null);
        }
    }
}
