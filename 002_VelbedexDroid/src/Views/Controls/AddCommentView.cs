/*
 * Composite view that fills itself with the AddCommentToolbar layout. Every constructor, including
 * the one the runtime uses to wrap an existing Java object, calls Init. Init inflates the layout
 * with this view as root, so the toolbar's views become its children.
 */
using System;
using Android.Content;
using Android.Widget;

namespace Velbedex.Droid.Views.Controls
{
    public class AddCommentView : LinearLayout
    {
        public AddCommentView(Context context) : base(context)
        {
            Init();
        }

        public AddCommentView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Init();
        }

        public AddCommentView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init();
        }

        protected AddCommentView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        protected void Init()
        {
            var inflater = (Android.Views.LayoutInflater)(Context.GetSystemService("layout_inflater"));
            inflater.Inflate(Resource.Layout.AddCommentToolbar, this);
        }
    }
}
