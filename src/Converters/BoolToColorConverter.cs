/*
 * Gives green only when the value is the boolean true; false, null or a non-bool gives red, and
 * converting back always throws.
 */
using System.Globalization;

namespace TicketVerifierApp.Converters;

public class BoolToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is bool isVerified && isVerified)
            return Colors.Green;
        return Colors.Red;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
