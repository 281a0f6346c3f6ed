using Common.Models.Function;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalvaTec.Converter.Function
{
    /// <summary>
    /// Shows one step of the step list (a JObject or a typed model): "name" gives its function name,
    /// "desc" its datagrid description, "canrun" whether it runs, "delay" its delay.
    /// </summary>
    public class FunctionInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            switch (parameter?.ToString())
            {
                case "name":
                    return CommandManager.Instance.GetFunctionName(value);
                case "desc":
                    return CommandManager.Instance.GetCommandDesc(value, true);
            }

            var model = JsonConvert.DeserializeObject<FunctionBaseModel>(JsonConvert.SerializeObject(value));
            return parameter?.ToString() == "canrun" ? (object)model.CanRun : model.Delay;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
