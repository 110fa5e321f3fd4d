/*
 * Shows a horizontal row of five star images and reports taps on them through a command. Init
 * makes two tinted copies of one star drawable, gold for active and light grey for inactive, and
 * then RefreshStars rebuilds the five child views. A star is active when its number is at most
 * Rating. Setting Rating to a different value rebuilds the row. Tapping a star runs
 * StarTapedCommand with RecordId and the star's number, and nothing in this class changes Rating
 * on a tap, so the displayed stars follow only what is later set on Rating.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using  Velbedex.Core.Models.UiModels;

namespace Velbedex.Droid.Views.Controls
{
    public class CustomRatingBar : LinearLayout
    {
        public CustomRatingBar(Context context) : base(context)
        {
            Init();
        }

        public CustomRatingBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public CustomRatingBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public CustomRatingBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected CustomRatingBar(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        void Init()
        {
            Orientation = Orientation.Horizontal;
            ActiveStar = Resources.GetDrawable(Resource.Drawable.Star_GoldLarge);
            // Mutate gives this drawable its own state, so the color filter set next stays on this
            // copy and does not carry over to InactiveStar, which is loaded from the same
            // resource.
            ActiveStar.Mutate();
            ActiveStar.SetColorFilter(new Color(255, 214, 0), PorterDuff.Mode.SrcAtop);
            InactiveStar = Resources.GetDrawable(Resource.Drawable.Star_GoldLarge);
            InactiveStar.Mutate();
            InactiveStar.SetColorFilter(new Color (212, 212, 212), PorterDuff.Mode.SrcAtop);
            RefreshStars ();
        }

        void RefreshStars()
        {
            // The old stars are removed first, so the row holds exactly five children after every
            // refresh.
            RemoveAllViews();
            // The stars are numbered 1 to 5, the scale that Rating is compared against in
            // CreateStar.
            for (int i = 1; i < 6; i++) {
                CreateStar (i);
            }
        }

        void CreateStar(int number)
        {
            // With Rating 3, stars 1 to 3 get ActiveStar and stars 4 and 5 get InactiveStar;
            // Rating 0 shows all five as inactive.
            var isActive = number <= Rating;
            var star = new NumberedImageView (Context);
            star.Number = number;
            star.SetImageDrawable (isActive ? ActiveStar : InactiveStar);
            star.Click += Star_Click;
            star.SetAdjustViewBounds (true);
            // WrapContent width with weight 1 splits the row's width equally among the five stars,
            // and SetAdjustViewBounds keeps each image's aspect ratio.
            AddView (star, new LayoutParams (LayoutParams.WrapContent, LayoutParams.MatchParent, 1f));
        }

        private void Star_Click(object sender, EventArgs e)
        {
            // Number is the star's position from 1 to 5, set in CreateStar, and it becomes the
            // Stars value sent to the command.
            var number = (sender as NumberedImageView).Number;
            // If no command is bound, the tap does nothing.
            if (StarTapedCommand != null)
            {
                StarTapedCommand.Execute(new StarsTapParameterModel() { Id = RecordId, Stars = number });
            }
        }

        public Drawable ActiveStar { get; set; }
        public Drawable InactiveStar { get; set; }
        public ICommand StarTapedCommand { get; set; }
        public string RecordId { get; set; }
        private int _rating;
        public int Rating
        {
            get
            {
                return _rating;
            }
            set
            {
                // Setting the same value again skips the rebuild and the redraw.
                if (value != _rating) {
                    _rating = value;
                    RefreshStars ();
                    Invalidate ();
                }
            }
        }

        /// <summary>
        /// ImageView that carries its star's position, so the shared click handler can tell which
        /// star was tapped.
        /// </summary>
        protected class NumberedImageView : ImageView
        {
            public NumberedImageView(Context context) : base(context)
            {
            }

            public NumberedImageView(Context context, IAttributeSet attrs) : base(context, attrs)
            {
            }

            public NumberedImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
            {
            }

            public NumberedImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
            {
            }

            protected NumberedImageView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public int Number { get; set; }
        }
    }
}
