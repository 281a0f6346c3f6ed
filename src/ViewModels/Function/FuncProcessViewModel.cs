using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using static Common.Models.Function.FunctionBaseModel;
using ProcessType = Common.Models.Function.FunctionProcessModel.ProcessType;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Dialog view model for opening or closing a program on one chosen host.
    /// </summary>
    public class FuncProcessViewModel : BaseViewModel
    {
        public FunctionProcessModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private FunctionProcessModel model;

        private FunctionProcessModel OrgModel;

        private CommandCollectionModel CommandCollection;

        /// <summary>
        /// One entry per ProcessType, Id being its value.
        /// </summary>
        public ObservableCollection<ComboxModel> Controls { get; } = new ObservableCollection<ComboxModel>();

        /// <summary>
        /// This sets up add mode: a new ProcessCtrl step with the configured default delay and an
        /// empty ExePath. OrgModel stays null.
        /// </summary>
        public FuncProcessViewModel(CommandCollectionModel ccm)
        {
            CommandCollection = ccm;
            Model = new FunctionProcessModel()
            {
                FType = FunctionType.ProcessCtrl,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
                ExePath = new byte[0],
            };

            // Every ProcessType is listed. Id is the enum value cast to int, so a combo choice
            // maps back to Control by value.
            foreach (ProcessType type in Enum.GetValues(typeof(ProcessType)))
            {
                Controls.Add(new ComboxModel() { Name = FunctionProcessModel.GetProcessString(type), Id = (int)type });
            }
        }

        /// <summary>
        /// Edit mode works on the Clone result. A non-null OrgModel makes save update the stored
        /// step instead of adding one.
        /// </summary>
        public void EditModel(FunctionProcessModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionProcessModel)amodel.Clone();

            // Checks the host this step already targets and unchecks every other client.
            MakeChecked(Model.IP);
        }

        public override void OnCheckCommand(ClientModel item)
        {
            // Clicking the host that is already checked changes nothing.
            if (item.IsChecked)
                return;

            Model.IP = item.IP;
            // The model's members do not notify, so the view re-reads the whole model.
            OnPropertyChanged(nameof(Model));

            MakeChecked(item.IP);
        }

        public override void OnSaveCommand(Window window)
        {
            // Every failed check returns with the dialog still open and nothing stored.
            if (!ValidateModel(Model))
            {
                return;
            }

            // The keyword is used only to close a process by keyword, the path otherwise.
            bool isKeyword = Model.Control == ProcessType.CloseKeyword;
            if (isKeyword && string.IsNullOrEmpty(Model.KeyName))
            {
                MessageBox.Show("请输入【关键字】");
                return;
            }

            if (!isKeyword && (Model.ExePath == null || Model.ExePath.Length == 0))
            {
                MessageBox.Show("请输入【程序路径】");
                return;
            }

            if (OrgModel != null)
            {
                // 编辑模式
                CommandManager.Instance.UpdateFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }
            else
            {
                // 添加模式
                CommandManager.Instance.AddFunctionToCommandCollectionModel(CommandCollection.FunctionList, Model);
            }

            ProjectManager.Instance.Save(true);

            window.Close();
        }

        /// <summary>
        /// An ip that matches no client leaves all clients unchecked. Clients sharing the same IP
        /// would all be checked.
        /// </summary>
        public void MakeChecked(string ip)
        {
            // Unchecks every other client, so exactly one stays checked.
            foreach (ClientModel client in ProjectManager.Instance.Project.ClientList)
            {
                client.IsChecked = client.IP == ip;
            }
        }
    }
}
