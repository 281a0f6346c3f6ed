/*
 * Two one-way converters summarize UI components for list display: one describes what a component
 * targets or sends, and the other names its kind. Each serializes the bound object, reads it back
 * as UIComponentBaseModel to get Type, then reads the same JSON again as the concrete model for
 * that type when it needs more fields. Types that are not recognized, and a null type, produce
 * "Error".
 */
using Common;
using Common.Models.UI.Commponent;
using System;
using System.Globalization;
using System.Windows.Data;
using static Common.Models.UI.Commponent.UIComponentBaseModel;
using Newtonsoft.Json;
using Common.Models.Function;
using ZalvaTec.Manager;

namespace ZalvaTec.Converter.UI
{
    public class ComponentCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string json = JsonConvert.SerializeObject(value);
            // Type is nullable, so a missing value falls through to the default branch.
            UIComponentType? type = JsonConvert.DeserializeObject<UIComponentBaseModel>(json).Type;
            switch (type)
            {
                case UIComponentType.Title:
                    return JsonConvert.DeserializeObject<UIComponentTitleButtonModel>(json).Command;
                case UIComponentType.WakeupButton:
                    var wm = JsonConvert.DeserializeObject<UIComponentWakeupButtonModel>(json);
                    return $"{wm.IP}（{wm.Mac}）";
                case UIComponentType.WellComeInputText:
                    var wcitm = JsonConvert.DeserializeObject<UIComponentWellcomeButtonModel>(json);
                    // Input-text components show their target as IP:port.
                    return $"{wcitm.IP}:{wcitm.Port}";
                case UIComponentType.SwitchButton:
                    UIComponentSwitchButtonModel sbm = JsonConvert.DeserializeObject<UIComponentSwitchButtonModel>(json);
                    // The same JSON is read twice: once as the switch model for IP and Lu, and
                    // once as FunctionExtensionModel for FullName, which ExtensionManager turns
                    // into the function name.
                    FunctionExtensionModel efm = JsonConvert.DeserializeObject<FunctionExtensionModel>(json);
                    string funcName = ExtensionManager.Instance.GetFuncName(efm.FullName);
                    // Lu must be a decimal integer string, or int.Parse throws. It is shown
                    // one-based, so Lu "0" gives "[第1路]".
                    return $"{funcName} {sbm.IP} [第{int.Parse(sbm.Lu) + 1}路]";
                case UIComponentType.PowerButton:
                    // A null IP is shown as an empty string.
                    return JsonConvert.DeserializeObject<UIComponentPowerButtonModel>(json).IP ?? "";
                case UIComponentType.VolumeSlider:
                    return JsonConvert.DeserializeObject<UIComponentVolumeButtonModel>(json).IP ?? "";
                case UIComponentType.UdpButton:
                    UIComponentUdpButtonModel eetm = JsonConvert.DeserializeObject<UIComponentUdpButtonModel>(json);
                    return $"{eetm.IP}:{eetm.Port} {eetm.Content}";
                case UIComponentType.SubGridView:
                    UIComponentSubViewButtonModel se = JsonConvert.DeserializeObject<UIComponentSubViewButtonModel>(json);
                    // ViewTitle goes through Helper.FromBase64 before it is shown.
                    return $"{Common.Helper.FromBase64(se.ViewTitle)}";
                default:
                    return "Error";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps each component type to a fixed Chinese label. Only sub-views need their concrete model,
    /// and they use it to count their children.
    /// </summary>
    public class ComponentTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string json = JsonConvert.SerializeObject(value);
            var model = JsonConvert.DeserializeObject<UIComponentBaseModel>(json);
            switch (model.Type)
            {
                case UIComponentType.Title:
                    return "指令按钮";
                case UIComponentType.WakeupButton:
                    return "唤醒按钮";
                case UIComponentType.WellComeInputText:
                    return "输入框";
                case UIComponentType.SwitchButton:
                    return "开关";
                case UIComponentType.PowerButton:
                    return "主机按钮";
                case UIComponentType.VolumeSlider:
                    return "音量拖动条";
                case UIComponentType.UdpButton:
                    return "UDP发送";
                case UIComponentType.SubGridView:
                    UIComponentSubViewButtonModel se = JsonConvert.DeserializeObject<UIComponentSubViewButtonModel>(json);
                    // The label includes the child count: three entries in ComponentList give
                    // "子视图（3）".
                    return $"子视图（{se.ComponentList.Count}）";
                default:
                    return "Error";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
