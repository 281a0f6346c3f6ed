/*
 * Runs the dialog that creates or edits a slideshow function within a command collection. The
 * constructor fills seven control choices and a new model whose control defaults to Next, with the
 * configured delay. EditModel shows a clone of an existing function and selects its client only
 * when ClientManager can find one for the stored IP. Client clicks go through
 * MakePPTListAndChecked, which works from a ClientModel rather than a bare IP. Saving validates,
 * then either updates or adds through CommandManager, persists the project and closes the window.
 */
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;

using ZalvaTec.Manager;
using ZalvaTec.Models;

using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Win32;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Windows;

namespace ZalvaTec.ViewModels.Function
{
    public class FuncPPTViewModel: BaseViewModel
    {
        FunctionPPTModel model = null;
        public FunctionPPTModel Model { get { return model; } set { SetProperty(ref model, value); } }
        /// <summary>
        /// Set by EditModel; a non-null value makes OnSaveCommand update instead of add.
        /// </summary>
        FunctionPPTModel OrgModel = null; // 编辑时的原始功能对象
        ObservableCollection<ComboxModel> controls = null;
        /// <summary>
        /// Collection passed to the constructor; its FunctionList receives the saved function.
        /// </summary>
        CommandCollectionModel CommandCollection = null;
        public System.Windows.Input.ICommand SelectFileCommand { get; }
        public ObservableCollection<ComboxModel> Controls { get { return controls; } set { SetProperty(ref controls, value); } }

        /// <summary>
        /// 初始化
        /// </summary>
        public FuncPPTViewModel(CommandCollectionModel ccm)
        {
            SelectFileCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(OnSelectFileCommand);
            CommandCollection = ccm;
            Controls = new ObservableCollection<ComboxModel>();
            // Index order gives the Ids: 0 play, 1 previous page, 2 next page, 3 bring to front, 4
            // close, 5 first page, 6 last page.
            string[] arr = { "播放", "上一页", "下一页", "前置", "关闭", "首页", "末页" };

            for (int i = 0; i < arr.Length; i++)
            {
                ComboxModel m = new ComboxModel() { Name = arr[i], Id = i };
                Controls.Add(m);
            }

            FunctionPPTModel fm = new FunctionPPTModel();
            fm.FType = FunctionBaseModel.FunctionType.Ppt;
            fm.Delay = ConfigManager.Instance.Config.DefaultCommandDelay;
            // New functions start on the Next control rather than on the first entry in the list.
            fm.Control = FunctionPPTModel.ControlType.Next;
            Model = fm;
        }

        private void OnSelectFileCommand()
        {
            try
            {
                // Root used to open the dialog and to require that the chosen file's directory
                // begins with it.
                string fp = Helper.AppDataPath("ZalvaTec") + "\\www\\resources";

                OpenFileDialog op = new OpenFileDialog
                {
                    InitialDirectory = fp,
                    ValidateNames = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Filter = "PowerPoint 放映|*.ppsx|PowerPoint 97-2003 放映|*.pps|所有文件|*.*",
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
                        // Strips the resources root before Base64-encoding, so
                        // "<root>\www\resources\ppt\a.ppsx" is stored as the encoding of
                        // "\ppt\a.ppsx".
                        Model.FilePath = Common.Helper.ToBase64(filePath.Replace(Helper.AppDataPath("ZalvaTec") + "\\www\\resources", ""));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or path work are logged only, and FilePath is left
                // unchanged.
                DebugManager.Instance.LogErrorOutput(ex.Message);
            }
        }

        /// <summary>
        /// 编辑PPT功能时的命令
        /// </summary>
        /// <param name="amodel"></param>
        public void EditModel(FunctionPPTModel amodel)
        {
            OrgModel = amodel;
            // The Clone result is what the view edits; OrgModel keeps the passed object and marks
            // edit mode.
            Model = (FunctionPPTModel)amodel.Clone();
            // The client is looked up by the original's IP. If none is found, the list selection
            // is left as it is.
            ClientModel client = ClientManager.Instance.SearchClientModelWithIp(amodel.IP);
            if (client != null)
            {
                MakePPTListAndChecked(client);
            }

        }

        public override void OnSaveCommand(Window window)
        {
            // A failed validation keeps the window open and saves nothing.
            if (ValidateModel(Model) == false) { return; }
            if (OrgModel != null)
            {
                CommandManager.Instance.UpdateFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            else
            {
                CommandManager.Instance.AddFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            // The project is written before the dialog closes.
            ProjectManager.Instance.Save(true);
            window.Close();
        }

        public override void OnCancelCommand(Window window)
        {
            window.Close();
        }

        public override void OnCheckCommand(ClientModel item)
        {
            // A click on an already checked client is ignored.
            if (item.IsChecked == true) { return; }
            MakePPTListAndChecked(item);

        }

        public override void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Checks each project client whose IP equals item.IP and copies that IP to Model.IP,
        /// unchecking all others. Only the IP of item is used, not the item object itself.
        /// </summary>
        public void MakePPTListAndChecked(ClientModel item)
        {
            foreach (ClientModel m in ProjectManager.Instance.Project.ClientList)
            {
                if (m.IP == item.IP)
                {
                    m.IsChecked = true;
                    Model.IP = item.IP;
                    continue;
                }
                m.IsChecked = false;
            }
        }
    }
}
