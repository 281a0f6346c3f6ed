using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace Common.Models
{
    /// <summary>
    /// 指令集：功能列表及执行设置，保存在项目文件中
    /// </summary>
    public class CommandCollectionModel : ObservableObject, ICloneable
    {
        private bool isRunning;
        /// <summary>
        /// New collections start enabled.
        /// </summary>
        private bool isEnabled = true;
        private bool isSelected;
        /// <summary>
        /// Assigning a new collection raises a change notification; adds and removes are reported
        /// by the collection itself.
        /// </summary>
        private ObservableCollection<object> functionList = new ObservableCollection<object>();

        public CommandCollectionModel()
        {
        }

        /// <summary>
        /// Only the name, group and memo are set; the UUID and all flags keep their defaults.
        /// </summary>
        public CommandCollectionModel(string commandName, long groupId, string memo)
        {
            CommandName = commandName;
            GroupId = groupId;
            Memo = memo;
        }

        [Required(ErrorMessage = "请输入【指令名】")]
        public string CommandName { get; set; }

        /// <summary>
        /// Each instance gets a new GUID. Loading overwrites it with the saved value, and Clone
        /// copies it unchanged, so a clone has the same UUID.
        /// </summary>
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 所属组，小于0表示未选择
        /// </summary>
        public long GroupId { get; set; } = -1;

        public string Memo { get; set; }

        /// <summary>
        /// 功能列表，项为功能 Model 或 JObject
        /// </summary>
        public ObservableCollection<object> FunctionList
        {
            get => functionList;
            set => SetProperty(ref functionList, value);
        }

        /// <summary>
        /// 执行前停止的指令名
        /// </summary>
        public ObservableCollection<string> StopCommandList { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// 其中任一指令正在执行时，本指令不执行
        /// </summary>
        public ObservableCollection<string> RunningCommandList { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// 是否输出执行过程
        /// </summary>
        public bool IsOutput { get; set; }

        /// <summary>
        /// 允许重复执行
        /// </summary>
        public bool Repeat { get; set; }

        /// <summary>
        /// 循环执行
        /// </summary>
        public bool RunLoop { get; set; }

        /// <summary>
        /// 启动时自动执行
        /// </summary>
        public bool IsAutoRun { get; set; }

        /// <summary>
        /// 执行前停止所有指令
        /// </summary>
        public bool StopAllCommand { get; set; }

        /// <summary>
        /// 定时执行
        /// </summary>
        public bool IsTime { get; set; }

        /// <summary>
        /// 定时执行的时间（时:分）
        /// </summary>
        public DateTime SendTime { get; set; }

        /// <summary>
        /// Day flags read by Helper.IsCanTimingRun. If all are false, the timer matches no day.
        /// </summary>
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }
        public bool Sunday { get; set; }

        public bool IsRunning
        {
            get => isRunning;
            set => SetProperty(ref isRunning, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public object Clone()
        {
            // The JSON round trip also copies IsRunning and IsSelected. Because the element type
            // is object, FunctionList items come back as JObject.
            return JsonConvert.DeserializeObject<CommandCollectionModel>(JsonConvert.SerializeObject(this));
        }
    }
}
