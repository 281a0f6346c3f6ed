using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using System.Windows;
using static Common.Models.Function.FunctionBaseModel;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Dialog view model for waking, shutting down or rebooting one chosen host or all hosts.
    /// </summary>
    public class FuncShutdownViewModel : BaseViewModel
    {
        public FunctionClientModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private FunctionClientModel model;

        private FunctionClientModel OrgModel;

        private CommandCollectionModel CommandCollection;

        /// <summary>
        /// 唤醒、关机 or 重启, after the type.
        /// </summary>
        public string Title { get; }

        public FuncShutdownViewModel(CommandCollectionModel ccm, FunctionType type)
        {
            CommandCollection = ccm;
            Title = type == FunctionType.Wake ? "唤醒" : type == FunctionType.Shutdown ? "关机" : "重启";
            Model = new FunctionClientModel()
            {
                FType = type,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
            };
        }

        public void EditModel(FunctionClientModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionClientModel)amodel.Clone();

            MakeChecked(Model.IP);
        }

        public override void OnCheckCommand(ClientModel item)
        {
            if (item.IsChecked)
                return;

            Model.IP = item.IP;
            Model.MacAddress = item.MacAddress;
            // The model's members do not notify, so the view re-reads the whole model.
            OnPropertyChanged(nameof(Model));

            MakeChecked(item.IP);
        }

        public override void OnSaveCommand(Window window)
        {
            if (!ValidateModel(Model))
            {
                return;
            }

            if (!Model.IsAllClient)
            {
                // Wake-on-LAN goes to the MAC address; shutdown and reboot go to the IP.
                if (Model.FType == FunctionType.Wake && !Helper.IsValidMac(Model.MacAddress))
                {
                    MessageBox.Show("请选择【主机】或输入正确的【MAC地址】");
                    return;
                }

                if (Model.FType != FunctionType.Wake && string.IsNullOrEmpty(Model.IP))
                {
                    MessageBox.Show("请选择【主机】");
                    return;
                }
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
