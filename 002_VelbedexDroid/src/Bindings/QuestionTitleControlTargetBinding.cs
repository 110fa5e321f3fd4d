/*
 * One-way binding that copies a ContentStateEnum value from the view model into a
 * QuestionTitleControl's ContentState.
 */
using System;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Droid.Target;
using Velbedex.Core.Enums;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Bindings {
    class QuestionTitleControlTargetBinding : MvxAndroidTargetBinding {
        public override Type TargetType => typeof(ContentStateEnum);
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public QuestionTitleControlTargetBinding(QuestionTitleControl target)
            : base(target) {
        }

        protected override void SetValueImpl(object target, object value) {
            var questionTitleControl = (QuestionTitleControl)target;
            if (questionTitleControl == null)
                return;

            // A null value is ignored, so the control keeps its previous state.
            if (value == null)
                return;

            // Unboxing requires the source to supply a ContentStateEnum; a value of another type
            // throws here.
            var contentState = (ContentStateEnum)value;
            questionTitleControl.ContentState = contentState;
        }
    }
}
