/*
 * Draws small blue-grey dots near the bottom of a TabLayout under the first and second tabs.
 * Setting FirstTabUpdated or SecondTabUpdated stores the flag and calls Invalidate, so Draw runs
 * again. Draw paints the normal tabs first and then one dot for each flag that is true.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.Design.Widget;
using Android.Util;

namespace Velbedex.Droid.Views.Controls
{
    public class ContentIndicatorTabLayout : TabLayout
    {
        bool _firstTabUpdated;
        bool _secondTabUpdated;

        /// <summary>
        /// Read once by Init from the bluegrey color resource, and every constructor calls Init, so
        /// Draw can use it without checking.
        /// </summary>
        private Color _blueColor;

        public ContentIndicatorTabLayout(Context context) : base(context)
        {
            Init();
        }

        public ContentIndicatorTabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public ContentIndicatorTabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        protected ContentIndicatorTabLayout(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        void Init()
        {
            _blueColor = Resources.GetColor(Resource.Color.bluegrey);
        }
        public bool FirstTabUpdated
        {
            get
            {
                return _firstTabUpdated;
            }
            set
            {
                _firstTabUpdated = value;
                Invalidate();
            }
        }
                
        public bool SecondTabUpdated
        {
            get
            {
                return _secondTabUpdated;
            }
            set
            {
                _secondTabUpdated = value;
                Invalidate();
            }
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            var density = Resources.DisplayMetrics.Density;
            // Treats all tabs as equally wide: with Width 720 and TabCount 3 each tab spans 240
            // px, so the first dot sits at x 120 and the second, at stepWidth * 1.5, at x 360.
            var stepWidth = (float)Width / TabCount;

            var paint = new Paint ();
            paint.Color = _blueColor;
            if (FirstTabUpdated)
            {
                // The dot has a radius of 2 dp and its centre sits 12 dp above the canvas bottom;
                // at density 2 that is a 4 px radius at height minus 24 px.
                canvas.DrawCircle (stepWidth / 2, canvas.Height - 12 * density, 2 * density, paint);
            }

            if (SecondTabUpdated)
            {
                canvas.DrawCircle (stepWidth * 1.5f, canvas.Height - 12 * density, 2 * density, paint);
            }
        }
    }
}
