/*
 * WebView that shows bound HTML fragments inside a fixed wrapper, can be capped at a maximum
 * height, and fetches same-origin resources with a bearer token. Setting HtlmContent wraps the
 * text with default styles, the anchorme script and mention conversion, then loads it against the
 * base URL from ISettingsManager. BindableViewClient fetches requests to that base URL's scheme,
 * host and port itself with an Authorization header, and hands other links to an external app.
 * After each page load it calls back into TriggerBackgroundColor to apply anchorme and reapply the
 * stored background colour.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Velbedex.Core.Converters;
using Velbedex.Core.Contracts.Managers;
using Velbedex.Droid.Helpers;
using MvvmCross.Platform;
using Org.Apache.Http.Client;
using Org.Apache.Http.Client.Methods;
using Org.Apache.Http.Impl.Client;
using MvvmCross.Platform.WeakSubscription;
using Android.Graphics;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Content.Res;

namespace Velbedex.Droid.Views.Controls
{
    public class BindableWebView : WebView
    {
        string _htmlContent;
        string _rgbaBackground;

        /// <summary>
        /// -1 disables the cap. Setting it requests a new layout, so OnMeasure applies it at once.
        /// </summary>
        public int MaxHeight
        {
            get
            {
                return _maxHeight;  
            }
            set
            {
                _maxHeight = value;
                this.RequestLayout();
            }
        }

        int _maxHeight = -1;

        /// <summary>
        /// Default base. It has no host, so IsBaseUrlRequest rejects every URL while this value is
        /// in use.
        /// </summary>
        string _baseUrl = "https://";

        public BindableWebView(Context context) : base(context)
        {
            Init(null);
        }

        public BindableWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public BindableWebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(attrs);
        }

        public BindableWebView(Context context, IAttributeSet attrs, int defStyleAttr, bool privateBrowsing) : base(context, attrs, defStyleAttr, privateBrowsing)
        {
            Init(attrs);
        }

        public BindableWebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }

        protected BindableWebView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init(null);
        }

        void Init(IAttributeSet attrs)
        {
            if (attrs != null)
            {
                TypedArray a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.BindableWebView, 0, 0);
                // GetDimension converts the XML dimension to pixels and the cast truncates it. A
                // missing attribute leaves -1, meaning no cap.
                _maxHeight = (int)a.GetDimension(Resource.Styleable.BindableWebView_MaxHeight, -1);
                a.Recycle();
            }

            var settingsManager = Mvx.Resolve<ISettingsManager>();
            if(settingsManager != null)
            {
                _baseUrl = settingsManager.ShortBaseUrl;
            }

            SetOnTouchListener(new WebViewScrollDisableTouchListener());
            SetScrollContainer(false);
            Settings.JavaScriptEnabled = true;
            Settings.DomStorageEnabled = true;
            Settings.LoadsImagesAutomatically = true;
            // MixedContentMode exists only from Lollipop on; earlier releases keep their default
            // handling.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            }

            SetWebChromeClient(new WebChromeClient());
            // Token and base URL are handed to the client here, so values the settings manager
            // changes later do not reach it.
            SetWebViewClient(new BindableViewClient(settingsManager.Token, _baseUrl));
        }

        internal void SetContentBackgroundColor(Android.Graphics.Color value)
        {
             // Invariant culture keeps the decimal point a dot, and alpha is scaled to 0–1 with up
             // to two decimals. For example, Color(255,255,255,128) gives rgba(255,255,255,0.5).
             _rgbaBackground = string.Format(System.Globalization.CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3:0.##})", value.R, value.G, value.B, value.A / 255.0);
            if (!string.IsNullOrEmpty(_rgbaBackground))
            {
                // Applied now and also stored, because the next page load replaces the body and
                // TriggerBackgroundColor then reapplies it.
                EvaluateJavascript(string.Format("document.body.style.background = '{0}'", _rgbaBackground), null);
            }
        }

        public string HtlmContent
        { 
            get
            {
                return _htmlContent;
            }
            set
            { 
                _htmlContent = value;
                // The getter returns the raw text; only this wrapped copy is loaded.
                var content = string.Format("<script src='file:///android_asset/anchorme.min.js'></script> {0}<div class='nxt-description'>{1}</div>", Constants.DefaultHtmlStyles, UserMentioningConverter.Convert(_htmlContent, true));

                // Loading against _baseUrl makes relative links resolve to the server, so those
                // requests pass IsBaseUrlRequest and carry the token.
                LoadDataWithBaseURL(_baseUrl, content, "text/html", "UTF-8", null);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            // Example: content measuring 900 px with MaxHeight 400 is reported as 400 px high, and
            // the measured width is kept.
            if (_maxHeight != -1 && MeasuredHeight > _maxHeight)
            {
                SetMeasuredDimension(MeasuredWidth, _maxHeight);
            }
        }

        internal void TriggerBackgroundColor()
        {
            // Called from OnPageFinished. Rewrites the body through the anchorme function loaded
            // by the asset script, then reapplies any stored background.
            EvaluateJavascript("document.body.innerHTML = anchorme(document.body.innerHTML)", null);
            if (!string.IsNullOrEmpty(_rgbaBackground))
            {
                EvaluateJavascript(string.Format("document.body.style.background = '{0}'", _rgbaBackground), null);
            }
        }
    }

    class BindableViewClient : WebViewClient
    {
        const string AUTH_HEADER = "Authorization";
        const string AUTH_HEADER_BEARER_FORMAT = "Bearer {0}";

        string _token;
        string _baseUrl;

        public BindableViewClient(string token, string baseUrl)
        {
            _token = token;
            _baseUrl = baseUrl;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            (view as BindableWebView)?.TriggerBackgroundColor();
        }

        /// <summary>
        /// WebView calls this off the UI thread, which lets the blocking HTTP call below run here.
        /// </summary>
        public override WebResourceResponse ShouldInterceptRequest(WebView view, string url)
        {
            if (!IsBaseUrlRequest(url))
            {
                return base.ShouldInterceptRequest(view, url);
            }

            try
            {
                var client = new DefaultHttpClient();
                HttpGet method = new HttpGet(url);

                // Same-origin requests get the bearer token added, e.g. "Bearer abc" for token
                // abc.
                method.SetHeader("Authorization", string.Format(AUTH_HEADER_BEARER_FORMAT, _token));

                var response = client.Execute(method);
                var ct = response.Entity.ContentType;
                var ce = response.Entity.ContentEncoding;
                var res = response.Entity.Content;

                string mimeType = null;
                string encoding = null;

                if(ct != null)
                {
                    mimeType = ct.Value;
                }

                if (ce != null)
                {
                    encoding = ce.Value;
                }
                // Content type and encoding stay null when the response omits them.
                return new WebResourceResponse(mimeType, encoding, res);
            }
            catch (Org.Apache.Http.Client.ClientProtocolException)
            {
                // Returning null from any of these catches hands the request back to the WebView's
                // normal loading.
                return null;
            }
            catch (Java.IO.IOException)
            {
                return null;
            }
            catch (Java.Lang.IllegalArgumentException)
            {
                return null;
            }
        }

        bool IsBaseUrlRequest(string url)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(_baseUrl))
            {
                return false;
            }

            var target = Android.Net.Uri.Parse(url);
            var baseUri = Android.Net.Uri.Parse(_baseUrl);
            if (target == null || baseUri == null || string.IsNullOrEmpty(baseUri.Host))
            {
                return false;
            }

            return string.Equals(target.Scheme, baseUri.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(target.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase)
                && target.Port == baseUri.Port;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // Asset URLs, such as the anchorme script, stay inside the WebView.
            if(url.Contains("file:///android_asset"))
            {
                return false;
            }

            // calling system browser to open hyperlinks outside of the app
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView, uri);
            try
            {
                view.Context.StartActivity(intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                // No installed app handles this link, so the tap does nothing.
            }

            // True stops the WebView from navigating itself, whether or not an app opened the
            // link.
            return true;
        }

    }
}
