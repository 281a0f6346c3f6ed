/*
 * Holds one project's data: name, UUID, file version, command groups, clients, video players,
 * video groups, the UI layout model, trial serial records, creation time, lock flag, password and
 * UI sync flag. All five collections and the UI model are created at construction, so none starts
 * null.
 */
using Common.Models.Client;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalvaTec.Models
{
    /// <summary>
    /// 项目模型
    /// </summary>
    public class ProjectModel : ObservableObject
    {
        /// <summary>
        /// 项目名称
        /// </summary>
        public string Name { get; set; } = "未命名项目";

        /// <summary>
        /// Each construction draws a fresh Guid, so two newly created projects get different UUIDs.
        /// </summary>
        public string UUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// 文件版本
        /// </summary>
        public int FileVer { get; set; } = 3;

        /// <summary>
        /// 项目分组列表
        /// </summary>
        public ObservableCollection<GroupModel> GroupList { get; set; } = new ObservableCollection<GroupModel>();

        /// <summary>
        /// 项目客户端列表
        /// </summary>
        public ObservableCollection<ClientModel> ClientList { get; set; } = new ObservableCollection<ClientModel>();

        /// <summary>
        /// 项目播放器列表
        /// </summary>
        public ObservableCollection<ClientVideoPlayerModel> VideoPlayerList { get; set; } = new ObservableCollection<ClientVideoPlayerModel>();

        /// <summary>
        /// 项目视频列表
        /// </summary>
        public ObservableCollection<ClientVideoGroupModel> VideoGroupList { get; set; } = new ObservableCollection<ClientVideoGroupModel>();

        /// <summary>
        /// 用于保存UI设计相关的信息，方便布局各个设备界面
        /// </summary>
        private Models.UI.UIModel uimodel=new Models.UI.UIModel();
        /// <summary>
        /// The only property here that raises a change notification when replaced; the others,
        /// collections included, notify nothing on reassignment.
        /// </summary>
        public Models.UI.UIModel UIModel
        {
            get => uimodel;
            set => SetProperty(ref uimodel, value);
        }

        /// <summary>
        /// 序列号列表
        /// </summary>
        public List<TrialModel> TrialSerialNumbers { get; set; } = new List<TrialModel>();

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;

        /// <summary>
        /// Locked starts false, Password starts empty and IsAutoSyncUI starts false.
        /// </summary>
        public bool Locked { get; set; }

        public string Password { get; set; } = string.Empty;

        public bool IsAutoSyncUI { get; set; }
    }
}
