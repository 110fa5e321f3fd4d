/*
 * One-way binding that switches the border of a RoundedImageView on or off from the view model.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Bindings {
    class RoundedImageCustomBinding : MvxAndroidTargetBinding {
        protected RoundedImageView BindableRoundedImageView => (RoundedImageView)Target;
        public override Type TargetType => typeof(RoundedImageView);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public RoundedImageCustomBinding(RoundedImageView target) : base(target) {
        }

        protected override void SetValueImpl(object target, object value) {
            var roundedImageView = (RoundedImageView)target;

            if (roundedImageView == null)
                return;

            // Null is ignored, leaving the border setting as it was.
            if (value == null)
                return;

            // The source value is unboxed as a bool, so the bound property must be a bool.
            bool isVisible = (bool)value;
            roundedImageView.IsVisibleImageBorder = isVisible;
        }
    }
}
