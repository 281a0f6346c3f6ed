/*
 * Turns a bound object that carries weekday flags into a space-separated list of Chinese weekday
 * labels for display; the conversion only works in one direction.
 */
using System;
using System.Windows.Data;
using Common.Models;
using Newtonsoft.Json;

namespace ZalvaTec.Converter.CommandCollection
{
    public class RunDayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Serializing to JSON and reading it back lets any object whose property names match
            // CommandCollectionModel be read, whatever its runtime type.
            string s = JsonConvert.SerializeObject(value);
            var model =JsonConvert.DeserializeObject<CommandCollectionModel>(s);
            string result = "";
            // Labels are appended from Monday to Sunday, each with a trailing space: Monday and
            // Friday set gives "周一 周五 ", and no flags set gives "".
            if (model.Monday) result += "周一 ";
            if (model.Tuesday) result += "周二 ";
            if (model.Wednesday) result += "周三 ";
            if (model.Thursday) result += "周四 ";
            if (model.Friday) result += "周五 ";
            if (model.Saturday) result += "周六 ";
            if (model.Sunday) result += "周日 ";
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
