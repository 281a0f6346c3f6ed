using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;

namespace Common.Models.UI.Commponent
{
    /// <summary>
    /// Pad 界面组件，含各按钮共用的名称、标题与字号
    /// </summary>
    public class UIComponentBaseModel : ObservableObject, ICloneable
    {
        /// <summary>
        /// 组件类型，Pad 按此值显示。每种组件一个值，各处使用的其他名称为别名
        /// </summary>
        public enum UIComponentType
        {
            /// <summary>
            /// 指令按钮
            /// </summary>
            TitleButton = 0,
            /// <summary>
            /// Aliases share one value, so every name parses to the number the Pad reads. ToString
            /// may return any alias, so keep the numbers fixed and compare values.
            /// </summary>
            Title = TitleButton,
            Button = TitleButton,
            BUTTON = TitleButton,

            /// <summary>
            /// 唤醒按钮
            /// </summary>
            WakeupButton = 1,
            WAKEUPBUTTON = WakeupButton,
            Wakeup = WakeupButton,

            /// <summary>
            /// 输入框（保存并发送）
            /// </summary>
            WellcomeButton = 2,
            /// <summary>
            /// WellComeInputText, WELLCOMETEXT and Send all have the value 2, the input box.
            /// </summary>
            WellComeInputText = WellcomeButton,
            WELLCOMETEXT = WellcomeButton,
            Send = WellcomeButton,

            /// <summary>
            /// 主机按钮
            /// </summary>
            PowerButton = 3,
            POWERBUTTON = PowerButton,

            /// <summary>
            /// 音量拖动条
            /// </summary>
            VolumeButton = 4,
            VolumeSlider = VolumeButton,
            VOLUMEBUTTON = VolumeButton,
            Volume = VolumeButton,

            /// <summary>
            /// UDP发送
            /// </summary>
            UdpButton = 5,
            UDP = UdpButton,

            /// <summary>
            /// 子视图
            /// </summary>
            SubViewButton = 6,
            SubGridView = SubViewButton,
            SubView = SubViewButton,
            SUBVIEW = SubViewButton,

            /// <summary>
            /// 插件开关
            /// </summary>
            SwitchButton = 7,
            /// <summary>
            /// EXTENSION has the value 7, the same as SwitchButton.
            /// </summary>
            EXTENSION = SwitchButton,
        }

        public UIComponentType Type { get; set; }

        /// <summary>
        /// Not generated here, unlike in the function and command models, so it is null until
        /// assigned.
        /// </summary>
        public string UUID { get; set; }

        /// <summary>
        /// 按钮名称（Base64）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 左侧标题（Base64）
        /// </summary>
        public string Title { get; set; }

        public bool ShowTitle { get; set; }

        /// <summary>
        /// Separate sizes for each client kind, all zero until set.
        /// </summary>
        public int TitleFontSize { get; set; }
        public int ButtonFontSize { get; set; }
        public int WebTitleFontSize { get; set; }
        public int WebButtonFontSize { get; set; }
        public int AndroidTitleFontSize { get; set; }
        public int AndroidButtonFontSize { get; set; }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public object Clone()
        {
            // Uses the runtime type, so subclass fields are copied; the UUID is copied too.
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this), GetType());
        }
    }
}
