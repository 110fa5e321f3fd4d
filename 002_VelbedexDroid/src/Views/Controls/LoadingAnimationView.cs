/*
 * Shows three centred dots side by side that keep pulsing between half and full opacity. Init
 * creates each dot as a plain view with the same background drawable and starts an endlessly
 * reversing alpha animation on it, the second and third delayed by 250 and 500 ms.
 * RestartAnimation starts again any of the three animations that has ended or never started.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Views.Animations;

namespace Velbedex.Droid.Views.Controls
{
    public class LoadingAnimationView : LinearLayout
    {
        private AlphaAnimation fadeIn1;
        private AlphaAnimation fadeIn2;
        private AlphaAnimation fadeIn3;
        private View view1;
        private View view2;
        private View view3;

        public LoadingAnimationView(Context context) : base(context)
        {
            Init();
        }

        public LoadingAnimationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public LoadingAnimationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public LoadingAnimationView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        protected LoadingAnimationView(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        void Init()
        {
            SetGravity (GravityFlags.Center);
            view1 = new View (Context);
            view1.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.chatBubbleTyping));
            view2 = new View (Context);
            view2.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.chatBubbleTyping));
            view3 = new View (Context);
            view3.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.chatBubbleTyping));
            // Density is truncated to an int, so at density 1.5 the dots are 8 px with 3 px
            // margins, and at 2.625 they are 16 px with 6 px margins.
            int density = (int)Resources.DisplayMetrics.Density;
            // All three dots share one LayoutParams instance. Each dot is 8 units square with 3
            // units on each side, so neighbouring dots are 6 units apart.
            var layoutParams = new LayoutParams (8 * density, 8 * density) { RightMargin = 3 * density, LeftMargin = 3 * density };
            AddView (view1, layoutParams);
            AddView (view2, layoutParams);
            AddView (view3, layoutParams);

            fadeIn1 = new AlphaAnimation(0.5f, 1);
            fadeIn1.Duration = 750;
            fadeIn1.RepeatMode = RepeatMode.Reverse;
            // A RepeatCount of -1 repeats forever, and Reverse makes every other cycle fade back
            // down: 750 ms rising, then 750 ms falling.
            fadeIn1.RepeatCount = -1;
            view1.StartAnimation (fadeIn1);

            fadeIn2 = new AlphaAnimation(0.5f, 1);
            fadeIn2.Duration = 750;
            // StartOffset delays this dot's animation by 250 ms after it is started; the third dot
            // waits 500 ms.
            fadeIn2.StartOffset = 250;
            fadeIn2.RepeatMode = RepeatMode.Reverse;
            fadeIn2.RepeatCount = -1;
            view2.StartAnimation (fadeIn2);

            fadeIn3 = new AlphaAnimation(0.5f, 1);
            fadeIn3.Duration = 750;
            fadeIn3.StartOffset = 500;
            fadeIn3.RepeatMode = RepeatMode.Reverse;
            fadeIn3.RepeatCount = -1;
            view3.StartAnimation (fadeIn3);
        }

        public void RestartAnimation()
        {
            // An animation is started again only if it has ended or never started; a running one
            // is left alone so its cycle is not reset.
            if (fadeIn1.HasEnded || !fadeIn1.HasStarted)
                view1.StartAnimation (fadeIn1);
            if (fadeIn2.HasEnded || !fadeIn2.HasStarted)
                view2.StartAnimation (fadeIn2);
            if (fadeIn3.HasEnded || !fadeIn3.HasStarted)
                view3.StartAnimation (fadeIn3);
        }
    }
}
