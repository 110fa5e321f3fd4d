/*
 * Tag for the tagview library that can be deleted. It has a light grey background, also when
 * pressed, and dark grey text and delete indicator.
 */
using com.cunoraz.tagview;
using Android.Graphics;

namespace Velbedex.Droid.Views.Controls
{
    public class CustomTag : Tag
    {
        public CustomTag(string text) : base(text)
        {
            isDeletable = true;
            deleteIndicatorColor = Color.ParseColor("#424242");
            layoutColor = Color.ParseColor("#E0E0E0");
            layoutColorPress = Color.ParseColor("#E0E0E0");
            tagTextColor = Color.ParseColor("#424242");
        }
    }
}
