/*
 * Runs the dialog that creates or edits a PDF function within a command collection. The
 * constructor prepares a new model with the configured default delay and web port, plus five
 * page-control choices. EditModel swaps in a clone of an existing function and remembers the
 * original, which decides whether saving updates or adds. Picking a client funnels into
 * MakePDFListAndChecked, which keeps the shared project client list and Model.IP in step. The file
 * picker accepts only files under the resources folder and stores their relative path in Base64.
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
using System.IO;
using System.Windows;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// PDF功能视图模型
    /// </summary>
    public class FuncPDFViewModel : BaseViewModel
    {
        FunctionPDFModel model = null;
        public FunctionPDFModel Model { get { return model; } set { SetProperty(ref model, value); } }
        /// <summary>
        /// Non-null only after EditModel; OnSaveCommand uses that to choose update over add.
        /// </summary>
        FunctionPDFModel OrgModel = null; // 编辑时的原始功能对象
        ObservableCollection<ComboxModel> controls = null;
        /// <summary>
        /// Target collection whose FunctionList gets the saved function.
        /// </summary>
        CommandCollectionModel CommandCollection = null;
        public System.Windows.Input.ICommand SelectFileCommand { get; }
        public ObservableCollection<ComboxModel> Controls { get { return controls; } set { SetProperty(ref controls, value); } }

        /// <summary>
        /// 初始化
        /// </summary>
        public FuncPDFViewModel(CommandCollectionModel ccm)
        {
            // The command is typed with a Window parameter, unlike the audio and PPT dialogs.
            SelectFileCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<Window>(OnSelectFileCommand);
            CommandCollection = ccm;
            FunctionPDFModel fm = new FunctionPDFModel();
            fm.Delay = ConfigManager.Instance.Config.DefaultCommandDelay;
            fm.FType = FunctionBaseModel.FunctionType.Pdf;
            // The web port comes from configuration at creation time and is not re-read later.
            fm.WebPort = ConfigManager.Instance.Config.WebPort;
            Model = fm;
            Controls = new ObservableCollection<ComboxModel>();
            // Array indexes become the Ids: 0 open, 1 previous page, 2 next page, 3 first page, 4
            // last page.
            string[] arr = { "打开", "上一页", "下一页", "首页", "末页" };

            for (int i = 0; i < arr.Length; i++)
            {
                ComboxModel m = new ComboxModel() { Name = arr[i], Id = i };
                Controls.Add(m);
            }
        }
        private  void OnSelectFileCommand(Window window)
        {
            try
            {
                // Serves as the dialog's start folder and as the required prefix of the chosen
                // file's directory.
                string fp = Helper.AppDataPath("ZalvaTec") + "\\www\\resources";

                OpenFileDialog op = new OpenFileDialog
                {
                    InitialDirectory = fp,
                    ValidateNames = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    Filter = "PDF文件|*.pdf|所有文件|*.*",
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
                        // Removes the resources root before encoding, so
                        // "<root>\www\resources\doc\x.pdf" is stored as the Base64 of
                        // "\doc\x.pdf".
                        Model.FilePath = Common.Helper.ToBase64(filePath.Replace(Helper.AppDataPath("ZalvaTec") + "\\www\\resources", ""));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, and the model is left as it was before the dialog
                // opened.
                DebugManager.Instance.LogErrorOutput(ex.Message);
            }
        }

        /// <summary>
        /// 编辑PDF功能时的命令
        /// </summary>
        /// <param name="amodel"></param>
        public void EditModel(FunctionPDFModel amodel)
        {
            OrgModel = amodel;
            // The Clone result becomes the bound model, while OrgModel holds the object that was
            // passed in.
            Model = (FunctionPDFModel)amodel.Clone();
            MakePDFListAndChecked(Model.IP);
        }

        public override void OnSaveCommand(Window window)
        {
            // On a failed validation nothing is saved and the window remains open.
            if (ValidateModel(Model) == false) { return; }

            if (OrgModel != null)
            {
                CommandManager.Instance.UpdateFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            else
            {
                CommandManager.Instance.AddFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            // Saves the whole project after the collection has changed, then closes the dialog.
            ProjectManager.Instance.Save(true);
            window.Close();
        }

        public override void OnCancelCommand(Window window)
        {
            window.Close();
        }

        public override void OnCheckCommand(ClientModel item)
        {
            // Ignores clicks on a client that is already checked, keeping the current selection.
            if (item.IsChecked == true) { return; }
            MakePDFListAndChecked(item.IP);
        }
        /// <summary>
        /// Checks every project client whose IP equals ip and copies that IP into Model.IP, and
        /// unchecks all the rest. With no match, every client is unchecked and Model.IP is left
        /// unchanged.
        /// </summary>
        public void MakePDFListAndChecked(string ip)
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
