using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalvaTec.Converter
{
    /// <summary>
    /// Hands several bound values on as one object[] command parameter (ClientsViewModel.SaveCommand).
    /// </summary>
    public class MultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
