using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace Common.Models.Client
{
    /// <summary>
    /// 连接过的客户端（主机、iOS、Android、网页），保存在项目文件中
    /// </summary>
    public class ClientModel : ObservableObject
    {
        /// <summary>
        /// 客户端类型，值由客户端在 CONN/INFO 中上报；同一含义的多个名称为别名
        /// </summary>
        public enum ClientType
        {
            /// <summary>
            /// 主机
            /// </summary>
            Client = 1,
            /// <summary>
            /// These aliases all have the value 1, so each one parses to Client. ToString on 1 may
            /// return any alias, so compare values, not names.
            /// </summary>
            SuperClient = Client,
            SLAVE = Client,
            XiriosServer = Client,
            MCORE = Client,
            SERVER = Client,
            KXY = Client,

            /// <summary>
            /// Each uppercase alias has the same value as its mixed-case name.
            /// </summary>
            iOS = 2,
            IOS = iOS,

            Android = 3,
            ANDROID = Android,

            Web = 4,
            WEB = Web,
        }

        private string memo;
        private string onlineTime;
        /// <summary>
        /// A client read from CONN/INFO is online; loading a project and a closed session set false.
        /// </summary>
        private bool connected = true;
        private bool isChecked;
        private uint volume;

        public string IP { get; set; }

        public ClientType Type { get; set; }

        /// <summary>
        /// 备注（Base64）
        /// </summary>
        public string Memo
        {
            get => memo;
            set => SetProperty(ref memo, value);
        }

        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string MacAddress { get; set; } = "";

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string Ver { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// 在线时长
        /// </summary>
        public string OnlineTime
        {
            get => onlineTime;
            set => SetProperty(ref onlineTime, value);
        }

        public bool Connected
        {
            get => connected;
            set => SetProperty(ref connected, value);
        }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        public uint Volume
        {
            get => volume;
            set => SetProperty(ref volume, value);
        }
    }
}
