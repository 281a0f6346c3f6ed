/*
 * Runs the dialog that creates or edits an audio function inside one command collection. The
 * constructor builds a fresh model with the configured default delay and three control choices.
 * EditModel instead shows a clone of an existing function and keeps the original, whose presence
 * later makes OnSaveCommand update rather than add. A click on a client goes through
 * OnCheckCommand to MakeAudioListAndChecked, which checks the clients with that IP in the shared
 * project list and writes the IP into the model. The file picker stores a Base64 form of the
 * chosen path relative to the application's resources folder.
 */
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;

using ZalvaTec.Manager;
using ZalvaTec.Models;

using Microsoft.Win32;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// 音频功能视图模型
    /// </summary>
    public class FuncAudioViewModel: BaseViewModel
    {
        /// <summary>
        /// Working model bound to the view. In edit mode it is the Clone result rather than the
        /// object passed to EditModel.
        /// </summary>
        FunctionAudioModel model = null;
        public FunctionAudioModel Model { get { return model; } set { SetProperty(ref model, value); } }
        FunctionAudioModel OrgModel = null; // 编辑时的原始功能对象
        /// <summary>
        /// Collection supplied by the constructor; its FunctionList receives the function on save.
        /// </summary>
        CommandCollectionModel CommandCollection = null;
        ObservableCollection<ComboxModel> controls = null;
        public System.Windows.Input.ICommand SelectFileCommand { get; }
        public ObservableCollection<ComboxModel> Controls { get { return controls; } set { SetProperty(ref controls, value); } }

        /// <summary>
        /// 编辑音频功能时的命令
        /// </summary>
        /// <param name="amodel"></param>
        public void EditModel(FunctionAudioModel amodel)
        {
            OrgModel = amodel;
            // The view edits the Clone result. OrgModel keeps the passed object, and because it is
            // then non-null, OnSaveCommand takes the update path.
            Model = (FunctionAudioModel)amodel.Clone();
            // Re-selects the client stored in the function, so the list shows which host it
            // targets.
            MakeAudioListAndChecked(Model.IP);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public FuncAudioViewModel(CommandCollectionModel ccm)
        {
            SelectFileCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(OnSelectFileCommand);
            CommandCollection = ccm;
            Model = new FunctionAudioModel();
            Model.FType = FunctionBaseModel.FunctionType.Audio;
            Model.Delay = ConfigManager.Instance.Config.DefaultCommandDelay;

            Controls = new ObservableCollection<ComboxModel>();
            // Each label's array index becomes its Id: 0 play, 1 stop, 2 loop play.
            string[] arr = { "播放", "停止", "循环播放" };

            for (int i = 0; i < arr.Length; i++)
            {
                ComboxModel m = new ComboxModel() { Name = arr[i], Id = i };
                Controls.Add(m);
            }
        }

        private void OnSelectFileCommand()
        {
            try
            {
                // This root is used both as the dialog's start folder and for the check below that
                // the chosen file lies inside it.
                string fp = Helper.AppDataPath("ZalvaTec") + "\\www\\resources";

                OpenFileDialog op = new OpenFileDialog
                {
                    InitialDirectory = fp,
                    ValidateNames = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Filter = "音频文件|*.mp3;*.wav|所有文件|*.*",
                    RestoreDirectory = true
                };

                // 显示对话框并获取结果
                var result = op.ShowDialog();

                // 处理结果
                if (result == true && Path.GetDirectoryName(op.FileName).StartsWith(fp, StringComparison.OrdinalIgnoreCase))
                {
                    string filePath = op.FileName;
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // Strips the resources root so only the remainder is Base64-encoded; for
                        // example, "<root>\www\resources\music\a.mp3" becomes "\music\a.mp3". A
                        // file outside the root fails the directory test above and leaves FilePath
                        // as it was.
                        Model.FilePath = Common.Helper.ToBase64(filePath.Replace(Helper.AppDataPath("ZalvaTec") + "\\www\\resources", ""));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or the path handling are only logged, and FilePath keeps
                // its previous value.
                DebugManager.Instance.LogErrorOutput(ex.Message);
            }
        }

        public override void OnSaveCommand(Window view)
        {
            // A failed validation returns before anything is stored, so the window stays open for
            // correction.
            if (ValidateModel(Model) == false) { return; }
            // OrgModel is set only by EditModel, so null means this is a new function to add.
            if (OrgModel != null)
            {
                CommandManager.Instance.UpdateFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            else
            {
                CommandManager.Instance.AddFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            // The project is persisted before the window closes.
            ProjectManager.Instance.Save(true);
            view.Close();
        }

        public override void OnCancelCommand(Window view)
        {
            view.Close();
        }

        public override void OnCheckCommand(ClientModel item)
        {
            // Clicking a client that is already checked does nothing, so a second click does not
            // clear the selection.
            if (item.IsChecked == true) { return; }
            MakeAudioListAndChecked(item.IP);

        }

        public override void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Walks every project client. Any client whose IP equals ip is checked and the IP is
        /// written to Model.IP, and every other client is unchecked. If nothing matches, all
        /// clients end up unchecked and Model.IP keeps its old value.
        /// </summary>
        public void MakeAudioListAndChecked(string ip)
        {
            foreach (ClientModel m in ProjectManager.Instance.Project.ClientList)
            {
                if (m.IP == ip)
                {
                    m.IsChecked = true;
                    Model.IP = ip;
                    continue;
                }
                m.IsChecked = false;
            }
        }
    }
}
