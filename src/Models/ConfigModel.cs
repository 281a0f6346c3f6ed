/*
 * Holds program settings: server address and port, the reboot schedule, web and WebSocket service
 * options, output and delay defaults, font sizes for several control ends, and saved window
 * placements. Twelve properties go through SetProperty and raise change notifications when their
 * value changes: IP, Port, CanCommandCreate, IsReboot, RebootTime and the seven weekday flags. The
 * rest are plain auto-properties whose changes notify nobody. Defaults come from initializers,
 * since the constructor is empty.
 */
using Common.Attributes;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalvaTec.Models
{
    public class ConfigModel : ObservableObject, ICloneable
    {
        /// <summary>
        /// The default endpoint is the loopback address, with port 1718 on the field below.
        /// </summary>
        private string ip = "127.0.0.1";

        [IP]
        public string IP
        {
            get => ip;
            set => SetProperty(ref ip, value);
        }

        private int port = 1718;

        [Port]
        public int Port
        {
            get => port;
            set => SetProperty(ref port, value);
        }

        /// <summary>
        /// false--是否自动隐藏到任务栏
        /// </summary>
        public bool IsAutoMin { get; set; }

        private bool canCommandCreate;

        public bool CanCommandCreate
        {
            get => canCommandCreate;
            set => SetProperty(ref canCommandCreate, value);
        }

        /// <summary>
        /// Created at construction, so it starts empty rather than null.
        /// </summary>
        public ObservableCollection<string> History { get; set; } = new ObservableCollection<string>();


        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public byte[] CanGroupCreate { get; set; }


        #region 重启软件

        private bool isReboot;

        /// <summary>
        /// 是否重启
        /// </summary>
        public bool IsReboot
        {
            get => isReboot;
            set => SetProperty(ref isReboot, value);
        }

        /// <summary>
        /// Initialized to the moment the object is constructed, not to a fixed time of day.
        /// </summary>
        private DateTime rebootTime = DateTime.Now;

        /// <summary>
        /// 重启时间
        /// </summary>
        public DateTime RebootTime
        {
            get => rebootTime;
            set => SetProperty(ref rebootTime, value);
        }

        #region 重启周期

        /// <summary>
        /// One flag per weekday; the seven are independent and all start false.
        /// </summary>
        private bool monday;

        /// <summary>
        /// 周一
        /// </summary>
        public bool Monday
        {
            get => monday;
            set => SetProperty(ref monday, value);
        }

        private bool tuesday;

        /// <summary>
        /// 周二
        /// </summary>
        public bool Tuesday
        {
            get => tuesday;
            set => SetProperty(ref tuesday, value);
        }

        private bool wednesday;

        /// <summary>
        /// 周三
        /// </summary>
        public bool Wednesday
        {
            get => wednesday;
            set => SetProperty(ref wednesday, value);
        }

        private bool thursday;

        /// <summary>
        /// 周四
        /// </summary>
        public bool Thursday
        {
            get => thursday;
            set => SetProperty(ref thursday, value);
        }

        private bool friday;

        /// <summary>
        /// 周五
        /// </summary>
        public bool Friday
        {
            get => friday;
            set => SetProperty(ref friday, value);
        }

        private bool saturday;

        /// <summary>
        /// 周六
        /// </summary>
        public bool Saturday
        {
            get => saturday;
            set => SetProperty(ref saturday, value);
        }

        private bool sunday;

        /// <summary>
        /// 周日
        /// </summary>
        public bool Sunday
        {
            get => sunday;
            set => SetProperty(ref sunday, value);
        }

        #endregion 重启周期

        #endregion 重启软件




        #region Web服务属性
        /// <summary>
        /// Web端口
        /// </summary>
        [Port]
        public int WebPort { get; set; } = 80;

        /// <summary>
        /// Starts true, unlike the flags above, which start false.
        /// </summary>
        public bool AutoStartWebHost { get; set; } = true;

        /// <summary>
        /// WebSocket端口
        /// </summary>
        [Port]
        public int WebSocketPort { get; set; } = 17180;

        /// <summary>
        /// WebSocket会话清理间隔时间
        /// </summary>
        public int ClearIdleSessionInterval { get; set; } = 11;

        /// <summary>
        /// WebSocket闲置自动关闭时间
        /// </summary>
        public int IdleSessionTimeOut { get; set; } = 11;


        #endregion

        #region 自动备份
        /// <summary>
        /// 备份方式
        /// </summary>
        public int BackupType { get; set; }
        #endregion

        /// <summary>
        /// Defaults to 0; this class gives it no unit.
        /// </summary>
        public int DelayStartServer { get; set; }

        /// <summary>
        /// 是否自动滚动日志区
        /// </summary>
        public bool AutoScrollToBottom { get; set; } = true;

        /// <summary>
        /// 命令发送时间间隔，指定命令之后的默认ms
        /// </summary>
        [Delay]

        public float DefaultCommandDelay { get; set; } = 1;

        /// <summary>
        /// 是否输出函数运行过程
        /// </summary>
        public bool IsOutputFunctionInfo { get; set; } = true;

        /// <summary>
        /// 是否输出函数运行过错误
        /// </summary>
        public bool IsOutputFunctionErrorInfo { get; set; } = true;

        /// <summary>
        /// Nested type for one window's saved name, position and size; FormInfoList below holds the
        /// entries and starts empty.
        /// </summary>
        public class FormInfoModel
        {
            public string Name { get; set; }
            public int X { get; set; }
            public int Y { get; set; }

            public int Width { get; set; }

            public int Height { get; set; }

            public int Parm1 { get; set; }


            public int Parm2 { get; set; }
        }

        /// <summary>
        /// 项目窗体信息
        /// </summary>
        public List<FormInfoModel> FormInfoList { get; set; } = new List<FormInfoModel>();

        /// <summary>
        /// Web控制端 按键字体大小
        /// </summary>
        public int DefaultButtonFontSize { get; set; } = 22;

        /// <summary>
        /// Web控制端 标题字体大小
        /// </summary>
        public int DefaultTitleFontSize { get; set; } = 22;

        /// <summary>
        /// Web控制端 按键字体大小
        /// </summary>
        public int DefaultWebButtonFontSize { get; set; } = 15;

        /// <summary>
        /// Web控制端 标题字体大小
        /// </summary>
        public int DefaultWebTitleFontSize { get; set; } = 15;

        /// <summary>
        /// Android控制端 按键字体大小
        /// </summary>
        public int DefaultAndroidButtonFontSize { get; set; } = 15;

        /// <summary>
        /// Android控制端 标题字体大小
        /// </summary>
        public int DefaultAndroidTitleFontSize { get; set; } = 15;

        /// <summary>
        /// netcore 3.1 默认使用的http版本,2支持http1和http2（若客户端支持）
        /// </summary>
        public int WWWVer { get; set; } = 2;

        /// <summary>
        /// Defaults to -1 rather than 0.
        /// </summary>
        public long GroupId { get; set; } = -1;

        public bool PlayerShowControls { get; set; }

        /// <summary>
        /// Empty because all defaults come from initializers, which run before this body.
        /// </summary>
        public ConfigModel()
        {
        }

        /// <summary>
        /// MemberwiseClone copies field values only, so the clone shares the History collection,
        /// FormInfoList with its entries, and the CanGroupCreate array with the original; adding to
        /// History on one shows in both.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
