/*
 * Turns one statistic of a ParameterData, chosen by the converter parameter, into a display value
 * whose rounding or text format depends on the parameter type. The result is a rounded double for
 * most types, a grouped whole-number string for the speed types, or "-" when a listed type has a
 * NaN statistic. Only one-way binding works, because ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using VelleLia.Common.Model.Files.Parsing;
using System.Globalization;
using VelleLia.Common.Model.Files.Recordings.Data;

namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
    [ValueConversion(typeof(ParameterData), typeof(double))]
    public class ParameterValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (null == value)
                return null;

            ParameterData param = (ParameterData)value;

            double d;
            // The converter parameter must be exactly "Min", "Max" or "Mean"; any other string, or
            // null, ends in NotSupportedException.
            switch ((string)parameter)
            {
                case "Min":
                    d = param.Min;
                    break;
                case "Max":
                    d = param.Max;
                    break;
                case "Mean":
                    d = param.Mean;
                    break;
                default:
                    throw new NotSupportedException();
            }

            switch (param.ParameterType)
            {
                // Extruder actual values keep one decimal, so 212.46 becomes 212.5.
                case Parameter.PRODUCT_EXTRUDER_ACTUAL :
                    {
                        // A NaN statistic is shown as "-" instead of a number, so the binding
                        // receives a string here rather than a double.
                        if (d.ToString() == "NaN")
                            return "-";

                        return Math.Round(d, 1);
                    }
                case Parameter.PRODUCT_EXTRUDER_SPEED_ACTUAL:
                case Parameter.PRODUCT_ADDITION_SPEED_ACTUAL:
                    {
                        if (d.ToString() == "NaN")
                            return "-";

                        // "#,0" rounds to a whole number with group separators, which become
                        // spaces; with a culture that uses a comma as the group separator, 12345.6
                        // gives "12 346".
                        return d.ToString("#,0").Replace(',', ' ');
                    }
                
                case Parameter.PIPE_COOLING_1_IN:
                    {
                        if (d.ToString() == "NaN")
                            return "-";

                        return Math.Round(d, 0);
                    }
                case Parameter.AMBIENT:
                    {
                        if (d.ToString() == "NaN")
                            return "-";

                        return Math.Round(d, 1);
                    }
                default:
                    {
                        // Types not listed are rounded to whole numbers, and a NaN statistic stays
                        // NaN here.
                        return Math.Round(d, 0);
                    }
            }
        }

        #endregion

        #region IValueConverter Members

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
