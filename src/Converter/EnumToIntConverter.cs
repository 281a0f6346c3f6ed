using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalvaTec.Converter
{
    /// <summary>
    /// Shows an enum whose values are the combo-box order (Control, Type) as that number, for a
    /// ComboBox's SelectedIndex or its SelectedValue over ComboxModel.Id, and stores the chosen
    /// number back as the enum.
    /// </summary>
    public class EnumToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum ? System.Convert.ToInt32(value) : -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No selection (-1 or null) leaves the model as it is.
            return value is int i && i >= 0 ? Enum.ToObject(targetType, i) : Binding.DoNothing;
        }
    }
}
