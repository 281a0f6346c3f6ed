using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace ZalvaTec.Converter
{
    /// <summary>
    /// Shows a name stored as UTF-8 bytes (GroupModel.Name, ClientVideoGroupModel.Name,
    /// ClientVideoModel.FileName) as text, and stores edited text back as bytes.
    /// </summary>
    public class BytesToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Encoding.UTF8.GetBytes(value as string ?? "");
        }
    }
}
