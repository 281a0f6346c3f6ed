using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;
using Common.Attributes;

namespace Common.Models.Function
{
    /// <summary>
    /// 指令集中的一个功能（步骤）
    /// </summary>
    public class FunctionBaseModel : ObservableObject, ICloneable
    {
        /// <summary>
        /// 功能类型，保存在项目文件并以 CMMD 发送到主机。
        /// 每种功能一个值，各处使用的其他名称为别名：
        /// 执行（CommandManager）、编辑（CommandsViewModel 与各功能窗口）、显示主机（ClientInfoConverter）
        /// </summary>
        public enum FunctionType
        {
            /// <summary>
            /// 唤醒（FunctionClientModel）
            /// </summary>
            WakeUp = 0,
            /// <summary>
            /// Aliases share one value, so every name parses to the same number. ToString may
            /// return any alias, and the numbers are saved and sent, so never renumber them.
            /// </summary>
            Wake = WakeUp,
            VoiceWake = WakeUp,

            /// <summary>
            /// 关机（FunctionClientModel）
            /// </summary>
            Shutdown = 1,
            SHUTDOWN = Shutdown,
            /// <summary>
            /// VoiceRecognition has the value 1 and is handled as Shutdown.
            /// </summary>
            VoiceRecognition = Shutdown,

            /// <summary>
            /// 重启（FunctionClientModel）
            /// </summary>
            Reboot = 2,
            REBOOT = Reboot,
            Suspend = Reboot,
            /// <summary>
            /// Suspend and CrazyAlgorithmLearner have the value 2, the same as Reboot.
            /// </summary>
            CrazyAlgorithmLearner = Reboot,

            /// <summary>
            /// 显示/隐藏主机窗口
            /// </summary>
            ShowHideWnd = 3,

            /// <summary>
            /// UDP（FunctionUdpModel）
            /// </summary>
            Udp = 4,
            /// <summary>
            /// OnlineUpdate has the value 4 and is handled as Udp.
            /// </summary>
            OnlineUpdate = Udp,

            /// <summary>
            /// TCP（FunctionUdpModel）
            /// </summary>
            Tcp = 5,
            /// <summary>
            /// RawUdp and MsgDailog have the value 5, the same as Tcp.
            /// </summary>
            RawUdp = Tcp,
            MsgDailog = Tcp,

            /// <summary>
            /// 调用指令（FunctionRunCommandCollectionModel）
            /// </summary>
            RunCommandCollection = 6,
            RunCMD = RunCommandCollection,
            CrazyRemind = RunCommandCollection,

            /// <summary>
            /// 串口（FunctionSerialModel）
            /// </summary>
            Serial = 7,
            SerialPort = Serial,

            /// <summary>
            /// 音量控制（FunctionVolumeModel）
            /// </summary>
            VolumeSetting = 8,
            Volume = VolumeSetting,
            VolumeControl = VolumeSetting,

            /// <summary>
            /// 控制程序（FunctionProcessModel）
            /// </summary>
            RunExternalApp = 9,
            ProcessCtrl = RunExternalApp,
            ProcessControl = RunExternalApp,

            /// <summary>
            /// 系统控制（FunctionSystemModel）
            /// </summary>
            SystemControl = 10,

            /// <summary>
            /// 音频控制（FunctionAudioModel）
            /// </summary>
            AudioControl = 11,
            AudioCtrl = AudioControl,
            Audio = AudioControl,
            MediaPlayer = AudioControl,

            /// <summary>
            /// 视频控制（FunctionVideoModel）
            /// </summary>
            VideoControl = 12,
            VideoCtrl = VideoControl,
            Video = VideoControl,
            VideoPlayer = VideoControl,

            /// <summary>
            /// 浏览器控制（FunctionWebModel）
            /// </summary>
            BrowserControl = 13,
            WEBCtrl = BrowserControl,
            Web = BrowserControl,
            OpenWeb = BrowserControl,

            /// <summary>
            /// PDF 控制（FunctionPDFModel）
            /// </summary>
            PDFControl = 14,
            PDFCtrl = PDFControl,
            Pdf = PDFControl,
            OpenPDF = PDFControl,

            /// <summary>
            /// PPT 控制（FunctionPPTModel）
            /// </summary>
            PPTControl = 15,
            PPTCtrl = PPTControl,
            Ppt = PPTControl,
            OpenPPT = PPTControl,

            /// <summary>
            /// 插件功能（FunctionExtensionModel）
            /// </summary>
            ExtensionFunction = 16,
            Extension = ExtensionFunction,
            ExtensionControl = ExtensionFunction,
        }

        /// <summary>
        /// A new GUID on creation. Loading replaces it with the saved value, and Clone copies it
        /// unchanged.
        /// </summary>
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The base class never sets this, so an instance that nothing assigns keeps WakeUp (0).
        /// </summary>
        public FunctionType FType { get; set; }

        /// <summary>
        /// 是否执行（忽略的功能为 false）
        /// </summary>
        public bool CanRun { get; set; } = true;

        /// <summary>
        /// 执行后延时（秒）
        /// </summary>
        [Delay]
        public float Delay { get; set; }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public object Clone()
        {
            // Uses the runtime type, so subclass fields are copied and the result has the subclass
            // type.
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }
    }
}
