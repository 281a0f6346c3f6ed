/*
 * Backs the dialog that creates or edits a video function in a command collection. The user picks
 * a client, a player, a control mode and, for video play, a file and play mode plus an end-play
 * file and mode. Combo indices start at -1 for nothing chosen and are copied onto Model only when
 * saving. EditModel switches to edit mode by cloning the original, so edits and Cancel leave it
 * untouched; saving validates, then updates or adds the function, saves the project and closes the
 * window.
 */
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using System.Collections.ObjectModel;
using System.Windows;
using ICommand = System.Windows.Input.ICommand;
using static Common.Models.Client.ClientVideoPlayModel;
using static Common.Models.Function.FunctionBaseModel;
using static Common.Models.Function.FunctionVideoModel;

namespace ZalvaTec.ViewModels.Function
{
    public class FuncVideoMainViewModel : BaseViewModel
    {
        public ICommand VSaveCommand { get; }

        public ICommand VCancelCommand { get; }

        public FunctionVideoModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        #region model support property

        public ObservableCollection<ClientVideoModel> VideoFileList
        {
            get => videoFileList;
            set => SetProperty(ref videoFileList, value);
        }

        public ObservableCollection<ClientVideoModel> EventVideoFileList
        {
            get => eventVideoFileList;
            set => SetProperty(ref eventVideoFileList, value);
        }

        public ICommand GroupSelectionChangedCommand { get; }

        public ICommand EventGroupSelectionChangedCommand { get; }

        public ICommand FileSelectionChangedCommand { get; }

        public ICommand EventFileSelectionChangedCommand { get; }

        /// <summary>
        /// Setting a group id also swaps the file list to that group's files, looked up through
        /// VideoManager.
        /// </summary>
        public long GroupId
        {
            get => groupId;
            set
            {
                SetProperty(ref groupId, value);

                VideoFileList = VideoManager.Instance.SearchGroupModelWithGid(groupId).VideoList;
            }
        }

        public long EventGroupId
        {
            get => eventGroupId;
            set
            {
                SetProperty(ref eventGroupId, value);

                EventVideoFileList = VideoManager.Instance.SearchGroupModelWithGid(eventGroupId).VideoList;
            }
        }

        public long ControlModeIndex
        {
            get => controlModeIndex;
            set => SetProperty(ref controlModeIndex, value);
        }

        public long PlayModeIndex
        {
            get => playModeIndex;
            set => SetProperty(ref playModeIndex, value);
        }

        public long EventPlayModeIndex
        {
            get => eventPlayModeIndex;
            set => SetProperty(ref eventPlayModeIndex, value);
        }

        #endregion

        private FunctionVideoModel model;

        /// <summary>
        /// Original function when editing, null when adding; it only decides between update and add
        /// in OnVSaveCommand.
        /// </summary>
        private FunctionVideoModel OrgModel;

        private readonly CommandCollectionModel CommandCollection;

        private Window _window;

        #region model support variable 

        private ObservableCollection<ClientVideoModel> videoFileList = new ObservableCollection<ClientVideoModel>();

        private ObservableCollection<ClientVideoModel> eventVideoFileList = new ObservableCollection<ClientVideoModel>();

        /// <summary>
        /// -1 means nothing selected; OnVSaveCommand rejects a control mode or play mode left at
        /// -1.
        /// </summary>
        private long groupId = -1;

        private long eventGroupId = -1;

        private long controlModeIndex = -1;

        private long playModeIndex = -1;
        private long eventPlayModeIndex = -1;

        #endregion

        /// <summary>
        /// Starts in add mode with a blank function using the configured default delay and empty
        /// player and play settings.
        /// </summary>
        public FuncVideoMainViewModel(CommandCollectionModel ccm, Window window)
        {
            _window = window;

            this.VSaveCommand = new RelayCommand(OnVSaveCommand);
            this.VCancelCommand = new RelayCommand(OnVCancelCommand);

            CommandCollection = ccm;

            this.GroupSelectionChangedCommand = new RelayCommand<int>(OnGroupSelectionChangedCommand);
            this.EventGroupSelectionChangedCommand = new RelayCommand<int>(OnEventGroupSelectionChangedCommand);

            Model = new FunctionVideoModel()
            {
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
                VideoPlayer = new ClientVideoPlayerModel(),
                VideoPlay = new ClientVideoPlayModel(),
            };
        }

        /// <summary>
        /// Switching group by row index shows that group's files and clears the chosen file, since
        /// it may not belong to the new group; the index must lie within VideoGroupList.
        /// </summary>
        private void OnGroupSelectionChangedCommand(int index)
        {
            VideoFileList = ProjectManager.Instance.Project.VideoGroupList[index].VideoList;
            Model.VideoPlay.VideoUUID = null;
        }

        private void OnEventGroupSelectionChangedCommand(int index)
        {
            EventVideoFileList = ProjectManager.Instance.Project.VideoGroupList[index].VideoList;
            Model.VideoPlay.EndPlayVideoUUID = null;
        }

        /// <summary>
        /// Linear search over every group's files; returns the first group holding the UUID, or
        /// null when none does.
        /// </summary>
        public ClientVideoGroupModel SearchVideoGroupModel(string videofileuuid)
        {
            foreach (ClientVideoGroupModel group in ProjectManager.Instance.Project.VideoGroupList)
            {
                foreach (ClientVideoModel video in group.VideoList)
                {
                    if (video.UUID == videofileuuid)
                    {
                        return group;
                    }
                }
            }
            return null;
        }

        public void EditModel(FunctionVideoModel fvmodel)
        {
            // Marks the original's client as checked before Model is replaced; the clone assigned
            // next carries the same IP.
            MakeListAndChecked(fvmodel.IP);

            OrgModel = fvmodel;
            Model = ((FunctionVideoModel)fvmodel.Clone());
            ControlModeIndex = (long)Model.VideoControlMode;

            // Restores the group and file list for the play file; if no group holds that file the
            // lists stay as they were.
            if (Model.VideoPlay.VideoUUID != null)
            {
                ClientVideoGroupModel groupModel = SearchVideoGroupModel(Model.VideoPlay.VideoUUID);
                if (groupModel != null)
                {
                    VideoFileList = groupModel.VideoList;
                    GroupId = groupModel.Id;
                }
            }

            if (Model.VideoPlay.EndPlayVideoUUID != null)
            {
                ClientVideoGroupModel groupModel = SearchVideoGroupModel(Model.VideoPlay.EndPlayVideoUUID);
                if (groupModel != null)
                {
                    EventVideoFileList = groupModel.VideoList;
                    EventGroupId = groupModel.Id;
                }
            }

            // Enum values are cast to long indices here and back in OnVSaveCommand, so each combo
            // index must equal its enum value.
            PlayModeIndex = (long)Model.VideoPlay.PlayMode;
            EventPlayModeIndex = (long)Model.VideoPlay.EndPlayMode;
        }

        public void OnVSaveCommand()
        {
            // Checks run in order and stop at the first failure with a message: base validation,
            // player, control mode, then the play settings.
            if (!ValidateModel(Model))
            {
                return;
            }

            if (Model.VideoPlayer == null || Model.VideoPlayer.Id <= 0)
            {
                MessageBox.Show("请选择【播放器】");
                return;
            }

            if (controlModeIndex < 0)
            {
                MessageBox.Show("请选择【控制】");
                return;
            }

            if (controlModeIndex == (long)ControlMode.VideoPlay)
            {
                if (Model.VideoPlay.VideoUUID == null)
                {
                    MessageBox.Show("请选择【视频文件】");
                    return;
                }

                if (playModeIndex < 0)
                {
                    MessageBox.Show("请选择【播放模式】");
                    return;
                }

                // An end-play file and mode are required only when the main video plays once or
                // loops.
                if (PlayModeIndex == (long)Mode.PlayOnce || PlayModeIndex == (long)Mode.LoopPlay)
                {
                    if (Model.VideoPlay.EndPlayVideoUUID == null)
                    {
                        MessageBox.Show("请选择【视频文件】");
                        return;
                    }

                    if (EventPlayModeIndex < 0)
                    {
                        MessageBox.Show("请选择【播放模式】");
                        return;
                    }
                }
            }

            // Selections live in the index fields until here, where they are copied onto Model
            // together with the type and player id.
            Model.FType = FunctionType.Video;
            Model.PlayerId = Model.VideoPlayer.Id;
            Model.VideoControlMode = (ControlMode)controlModeIndex;

            Model.VideoPlay.PlayMode = (Mode)PlayModeIndex;
            Model.VideoPlay.EndPlayMode = (Mode)EventPlayModeIndex;

            // Edit mode updates the entry in FunctionList from the clone; add mode appends it.
            if (OrgModel != null)
            {
                CommandManager.Instance.UpdateFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            else
            {
                CommandManager.Instance.AddFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }

            ProjectManager.Instance.Save(true);

            _window.Close();
        }

        public void OnVCancelCommand()
        {
            _window.Close();
        }

        /// <summary>
        /// Clicking an already checked client does nothing; otherwise it becomes the only checked
        /// client and its IP goes to Model.
        /// </summary>
        public override void OnCheckCommand(ClientModel item)
        {
            if (item.IsChecked)
                return;

            MakeListAndChecked(item.IP);
        }

        /// <summary>
        /// If no client has the IP, every client is unchecked and Model.IP keeps its value.
        /// </summary>
        public void MakeListAndChecked(string ip)
        {
            foreach (ClientModel client in ProjectManager.Instance.Project.ClientList)
            {
                if (client.IP == ip)
                {
                    client.IsChecked = true;

                    Model.IP = client.IP;
                }
                else
                {
                    client.IsChecked = false;
                }
            }
        }
    }
}
