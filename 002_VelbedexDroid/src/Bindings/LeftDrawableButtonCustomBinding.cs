/*
 * One-way binding that takes a drawable resource name, tints that drawable gray and shows it at
 * the left of a Button.
 */
using System;
using Android.Graphics;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Velbedex.Droid.Helpers;

namespace Velbedex.Droid.Bindings {
    public class LeftDrawableButtonCustomBinding : MvxAndroidTargetBinding {
        protected Button ButtonTarget => (Button)Target;

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override Type TargetType => typeof(string);

        public LeftDrawableButtonCustomBinding(Button target) : base(target) {

        }

        protected override void SetValueImpl(object target, object value) {
            string resourceName = (string)value;

            // Null or empty names leave the button's current drawable unchanged.
            if (string.IsNullOrEmpty(resourceName)) {
                return;
            }

            // The name is looked up at run time among the drawable resources of the app's own
            // package.
            int id = ButtonTarget.Resources.GetIdentifier(resourceName, "drawable", ButtonTarget.Context.PackageName);
            Android.Graphics.Drawables.Drawable drawable = ButtonTarget.Resources.GetDrawable(id);
            // Mutate gives this instance its own state, so the color filter does not tint other
            // uses of the same resource.
            drawable.Mutate();
            drawable.SetColorFilter(Constants.MoreButtonGrayColor, PorterDuff.Mode.SrcAtop);
            ButtonTarget.SetCompoundDrawablesWithIntrinsicBounds(drawable, null, null, null);
        }
    }
}
