/*
 * Produces the display target of a function entry: either the IP address it acts on or the memo
 * registered for that address. The bound object is first read as FunctionBaseModel to get its
 * FType, then the same JSON is read again as the concrete model for that type to get the IP.
 * Extension functions ask ExtensionManager for their target instead. The binding parameter chooses
 * between the raw IP and a ClientManager lookup.
 */
using Common.Models.Function;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalvaTec.Converter.Function
{
    public class ClientInfoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding value returns null before any serialization happens.
            if (value == null)
            {
                return null;
            }

            // Serializing and reading back lets the same JSON be parsed as several model types,
            // each taking only the properties it declares.
            string json = JsonConvert.SerializeObject(value);
            FunctionBaseModel bm = JsonConvert.DeserializeObject<FunctionBaseModel>(json);
            string ip = "";
            switch (bm.FType)
            {
                case FunctionBaseModel.FunctionType.VolumeControl:
                    ip = JsonConvert.DeserializeObject<FunctionVolumeModel>(json).IP;
                    break;
                case FunctionBaseModel.FunctionType.VoiceRecognition:
                case FunctionBaseModel.FunctionType.CrazyAlgorithmLearner:
                case FunctionBaseModel.FunctionType.VoiceWake:
                    var cc = JsonConvert.DeserializeObject<FunctionClientModel>(json);
                    // When a client-based function targets all clients, the fixed "所有主机" label is
                    // returned whatever the parameter is, and no IP lookup happens.
                    if (cc.IsAllClient)
                    {
                        return "所有主机";
                    }
                    ip = cc.IP;
                    break;
                case FunctionBaseModel.FunctionType.SerialPort:
                    ip = JsonConvert.DeserializeObject<FunctionSerialModel>(json).IP;
                    break;
                // CrazyRemind entries return "-" without reading any IP.
                case FunctionBaseModel.FunctionType.CrazyRemind:
                    return "-";
                case FunctionBaseModel.FunctionType.ProcessControl:
                    ip = JsonConvert.DeserializeObject<FunctionProcessModel>(json).IP;
                    break;
                case FunctionBaseModel.FunctionType.OnlineUpdate:
                case FunctionBaseModel.FunctionType.MsgDailog:
                    ip = JsonConvert.DeserializeObject<FunctionUdpModel>(json).IP;
                    break;
                case FunctionBaseModel.FunctionType.SystemControl:
                    ip = JsonConvert.DeserializeObject<FunctionSystemModel>(json).IP;
                    break;
                case FunctionBaseModel.FunctionType.MediaPlayer:
                    FunctionAudioModel am = JsonConvert.DeserializeObject<FunctionAudioModel>(json);
                    // Appending to the empty ip turns a null IP into "", whereas the plain
                    // assignments in the other cases keep null.
                    ip += am.IP;
                    break;
                case FunctionBaseModel.FunctionType.VideoPlayer:
                    ip = JsonConvert.DeserializeObject<FunctionVideoModel>(json).IP;
                    break;
                case FunctionBaseModel.FunctionType.OpenWeb:
                    FunctionWebModel wmdl = JsonConvert.DeserializeObject<FunctionWebModel>(json);
                    ip += wmdl.IP;
                    break;
                case FunctionBaseModel.FunctionType.OpenPDF:
                    FunctionPDFModel pdfmdl = JsonConvert.DeserializeObject<FunctionPDFModel>(json);
                    ip += pdfmdl.IP;
                    break;
                case FunctionBaseModel.FunctionType.OpenPPT:
                    FunctionPPTModel pptmdl = JsonConvert.DeserializeObject<FunctionPPTModel>(json);
                    ip += pptmdl.IP;
                    break;
                case FunctionBaseModel.FunctionType.ExtensionControl:
                    var emdl = JsonConvert.DeserializeObject<FunctionExtensionModel>(json);
                    // The target string comes from ExtensionManager rather than from an IP
                    // property on the model.
                    ip = ExtensionManager.Instance.GetFuncTarget(emdl);
                    break;
                // Types not listed leave ip as "", which then goes through the same ip-or-memo
                // choice below.
                default:
                    break;
            }
            // The parameter must be non-null. The exact string "ip" returns the address itself,
            // and any other value returns the memo ClientManager maps to that address.
            if (parameter.ToString() == "ip")
            {
                return ip;
            }
            else
            {
                return ClientManager.Instance.GetMemoWithIP(ip);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
