/*
 * Negates a boolean in both directions; a null or non-bool value maps to false in both Convert and
 * ConvertBack.
 */
using System.Globalization;

namespace TicketVerifierApp.Converters;

public class InverseBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? !b : false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? !b : false;
    }
}
