/*
 * One-way binding that pushes a string from the view model into a BindableWebView's HtlmContent
 * property; nothing flows back to the source.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Bindings {
    class BindableWebViewContentTargetBinding : MvxAndroidTargetBinding {
        protected BindableWebView BindableWebView => (BindableWebView)Target;
        public override Type TargetType => typeof(string);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public BindableWebViewContentTargetBinding(BindableWebView target) : base(target) {
        }

        protected override void SetValueImpl(object target, object value) {
            var webView = (BindableWebView)target;

            if (webView == null)
                return;

            // A null string is ignored, so the web view keeps whatever content it last showed.
            if (value == null)
                return;

            string html = (string)value;
            webView.HtlmContent = html;
        }
    }
}
