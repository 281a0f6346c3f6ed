/*
 * Display-only binding converter that passes the bound extension object to ExtensionManager, which
 * looks up its text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZalvaTec.Manager;

namespace ZalvaTec.Converter
{
    /// <summary>
    /// Shows a loaded extension's name, or its description when the parameter is "desc".
    /// </summary>
    public class ExtensionInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value returns null without asking the manager.
            if (value == null)
            {
                return null;
            }
            // Any parameter other than "desc", including none, gives the function name.
            return parameter as string == "desc" ? ExtensionManager.Instance.GetDesc(value) : ExtensionManager.Instance.GetFuncName(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
