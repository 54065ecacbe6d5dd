/*
 * Gives a check-mark glyph only for the boolean true and a cross for false, null or any non-bool
 * value; ConvertBack always throws.
 */
using System.Globalization;

namespace TicketVerifierApp.Converters;

public class BoolToStatusIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isVerified && isVerified)
        {
            return "✅";
        }
        else
        {
            return "❌";
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
