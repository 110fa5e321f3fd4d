/*
 * Shows an HTML string either in a web view or as formatted text. The choice is made once, from
 * the first non-empty content: content containing <img gets a BindableWebView, and other content
 * gets a TextView with clickable web and email links, filled through
 * HtmlToFormattedStringValueConverter. Later content goes to whichever view was chosen, even if it
 * would have led to the other choice. A solid color background is not drawn by the layout; it is
 * kept and passed on as the web view's content background.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Method;
using Android.Text.Util;
using Android.Util;
using Android.Widget;
using Java.Lang;
using Velbedex.Droid.UiConverters;

namespace Velbedex.Droid.Views.Controls
{
    public class HtmlContentSelectorView : LinearLayout
    {
        public HtmlContentSelectorView(Context context) : base(context)
        {
            Init();
        }

        public HtmlContentSelectorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public HtmlContentSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public HtmlContentSelectorView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected HtmlContentSelectorView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        /// <summary>
        /// Matches the literal text &lt;img anywhere in the content. The match is case-sensitive,
        /// so &lt;IMG does not select the web view.
        /// </summary>
        private System.Text.RegularExpressions.Regex _contentChecker = new System.Text.RegularExpressions.Regex("<img");
        bool _contentWasSet;
        bool _isUsingWebView;
        string _content;
        BindableWebView _webView;
        TextView _textView;
        HtmlToFormattedStringValueConverter _converter;
        /// <summary>
        /// Stored so the color can be applied to a web view that is only created when the first
        /// content arrives.
        /// </summary>
        Color? colorContent;
        private Color _blueColor;

        void Init()
        {
            _blueColor = Resources.GetColor (Resource.Color.bluegrey);
        }
        public override Drawable Background
        {
            get
            {
                return base.Background;
            }
            set
            {
                // The layout's own background is always cleared. Only a ColorDrawable's color is
                // kept; any other drawable makes colorContent null.
                base.Background = null;
                colorContent = (value as ColorDrawable)?.Color;
                if (colorContent.HasValue)
                    _webView?.SetContentBackgroundColor(colorContent.Value);
            }
        }

        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                // Null or empty content is ignored, so it neither clears the view nor settles the
                // display mode.
                if (string.IsNullOrEmpty(value))
                    return;
                if (!_contentWasSet)
                {
                    // The mode is decided only by the first accepted value and stays fixed
                    // afterwards.
                    _isUsingWebView = _contentChecker.IsMatch(value);
                    if (_isUsingWebView)
                    {
                        _webView = new BindableWebView(Context);
                        AddView(_webView);
                    }
                    else
                    {
                        _textView = new TextView(Context);
                        _textView.LinksClickable = true;
                        _textView.MovementMethod = LinkMovementMethod.Instance;
                        // Web and email addresses in plain text also become links, drawn in
                        // blue-grey.
                        _textView.AutoLinkMask = MatchOptions.WebUrls | MatchOptions.EmailAddresses;
                        _textView.SetLinkTextColor(_blueColor);
                        _converter = new HtmlToFormattedStringValueConverter();
                        AddView(_textView);
                    }


                    _contentWasSet = true;
                }

                _content = value;
                if (_isUsingWebView)
                {
                    _webView.HtlmContent = _content;
                }
                else
                {
                    // In text mode the HTML is converted into a styled char sequence by the value
                    // converter, with no converter parameter.
                    _textView.TextFormatted = _converter.Convert(_content, typeof(ICharSequence), null, System.Globalization.CultureInfo.CurrentCulture) as ICharSequence;
                }

                // Applied again after each content change so the web view keeps the stored color;
                // in text mode _webView is null and nothing happens.
                if (colorContent.HasValue)
                    _webView?.SetContentBackgroundColor(colorContent.Value);
            }

        }
    }
}
