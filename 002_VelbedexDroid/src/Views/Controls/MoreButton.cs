/*
 * A button with a localised "more" label in the accent colour and a disclosure icon at its end,
 * tinted with the same colour. Every constructor runs Init, so buttons inflated from XML, built in
 * code or wrapped from a JNI handle all look the same.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Velbedex.Core.Managers.General;

namespace Velbedex.Droid.Views.Controls
{
    class MoreButton : Button
    {
        public MoreButton(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public MoreButton(Context context) : base(context)
        {
            Init();
        }

        public MoreButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public MoreButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public MoreButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        /// <summary>
        /// Runs after the base constructor, so the text and colour set here replace any given in
        /// XML.
        /// </summary>
        void Init()
        {
            // Set text
            this.Text = LocalisationManager.GetString("solutionView_moreLabel_text");

            // Set color
            this.SetTextColor(Resources.GetColor(Resource.Color.accent));

            // Set icon
            var icon = this.Resources.GetDrawable(Resource.Drawable.other_disclosure);
            // Mutate gives this drawable its own state, so the colour filter does not tint other
            // uses of the same resource.
            icon.Mutate();
            icon.SetColorFilter(this.Resources.GetColor(Resource.Color.accent), PorterDuff.Mode.SrcAtop);
            // The end slot puts the icon right of the text in left-to-right layouts and left of it
            // in right-to-left ones.
            this.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, icon, null);

            // Left padding becomes the icon's width while the other sides keep their values, e.g.
            // a 24px icon gives 24px on the left.
            this.SetPadding(icon.IntrinsicWidth, this.PaddingTop, this.PaddingRight, this.PaddingBottom);
        }
    }
}
