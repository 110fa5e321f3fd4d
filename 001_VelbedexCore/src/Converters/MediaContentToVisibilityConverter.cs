/*
 * Binds an HtmlContentType to a bool, true for Media or MediaAndText, so mixed content turns on
 * both this and the text converter.
 */
using Velbedex.Core.Enums;
using Velbedex.Core.Helpers;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Velbedex.Core.Converters
{
    public class MediaContentToVisibilityConverter : MvxValueConverter<HtmlContentType, bool>
    {
        protected override bool Convert(HtmlContentType value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == HtmlContentType.Media || value == HtmlContentType.MediaAndText;
        }
    }
}
