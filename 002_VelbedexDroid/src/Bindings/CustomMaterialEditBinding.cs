/*
 * Two-way binding for a CustomMaterialEdit's text: values from the view model are written to Text,
 * and edits in its inner EditText are reported back through FireValueChanged.
 */
using System;
using Android.Text;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using Velbedex.Droid.Views.Controls;

namespace Velbedex.Droid.Bindings {
    class CustomMaterialEditBinding : MvxAndroidTargetBinding {
        public override Type TargetType => typeof(string);
        protected CustomMaterialEdit MaterialEdit => Target as CustomMaterialEdit;

        public CustomMaterialEditBinding(CustomMaterialEdit target) : base(target) {
        }

        public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

        /// <summary>
        /// Hooks the inner EditText rather than the control itself, so every text edit raises a
        /// change toward the source.
        /// </summary>
        public override void SubscribeToEvents() {
            MaterialEdit.EditText.TextChanged += EditText_TextChanged;
        }

        void EditText_TextChanged(object sender, TextChangedEventArgs e) {
            FireValueChanged(MaterialEdit.Text);
        }

        protected override void SetValueImpl(object target, object value) {
            var materialEdit = (CustomMaterialEdit)target;

            if (materialEdit == null)
                return;

            // Null values are skipped, leaving the current text in place.
            if (value == null)
                return;

            string textValue = (string)value;
            materialEdit.Text = textValue;
        }

        /// <summary>
        /// Detaches the handler so the EditText no longer calls into a disposed binding.
        /// </summary>
        protected override void Dispose(bool isDisposing) {
            if (isDisposing && MaterialEdit != null) {
                MaterialEdit.EditText.TextChanged -= EditText_TextChanged;
            }
            base.Dispose(isDisposing);
        }
    }
}
