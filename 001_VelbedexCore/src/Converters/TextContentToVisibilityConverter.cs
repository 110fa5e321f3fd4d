/*
 * Binds an HtmlContentType to a bool, true for Text or MediaAndText; for MediaAndText the media
 * converter also returns true.
 */
using  Velbedex.Core.Enums;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Velbedex.Core.Converters
{
    public class TextContentToVisibilityConverter : MvxValueConverter<HtmlContentType, bool>
    {
        protected override bool Convert (HtmlContentType value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == HtmlContentType.Text || value == HtmlContentType.MediaAndText;
        }
    }
}
