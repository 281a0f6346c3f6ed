using Common;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalvaTec.Converter
{
    /// <summary>
    /// Shows a text stored as Base64 (Memo, Title, Name, ViewTitle, TitleCN/EN) as plain text, and
    /// stores edited text back as Base64.
    /// </summary>
    public class Base64Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Helper.FromBase64(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Helper.ToBase64(value as string ?? "");
        }
    }
}
