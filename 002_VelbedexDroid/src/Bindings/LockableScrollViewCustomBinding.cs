/*
 * One-way binding that turns scrolling of a LockableScrollView on or off from a bool.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Bindings {
    public class LockableScrollViewCustomBinding : MvxAndroidTargetBinding {

        public LockableScrollViewCustomBinding(object target)
            : base(target) {
        }

        public override Type TargetType {
            get {
                return typeof(bool);
            }
        }

        public override MvxBindingMode DefaultMode {
            get {
                return MvxBindingMode.OneWay;
            }
        }

        protected override void SetValueImpl(object target, object value) {
            var lockableScrollView = target as LockableScrollView;

            // Targets of another type and null values are ignored.
            if (lockableScrollView == null || value == null)
                return;

            var pageEnabled = (bool)value;
            // The same flag drives both scrolling and the vertical scroll bar, so a locked view
            // also hides its bar.
            lockableScrollView.SetScrollEnabled(pageEnabled);
            lockableScrollView.VerticalScrollBarEnabled = pageEnabled;
        }
    }
}
