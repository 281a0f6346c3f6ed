using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using System.Windows;
using static Common.Models.Function.FunctionBaseModel;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Dialog view model for data sent out of a serial port of one chosen host.
    /// </summary>
    public class FuncSerialViewModel : BaseViewModel
    {
        public FunctionSerialModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private FunctionSerialModel model;

        private FunctionSerialModel OrgModel;

        private CommandCollectionModel CommandCollection;

        /// <summary>
        /// This sets up add mode: a new SerialPort step with the configured default delay. OrgModel
        /// stays null.
        /// </summary>
        public FuncSerialViewModel(CommandCollectionModel ccm)
        {
            CommandCollection = ccm;
            Model = new FunctionSerialModel()
            {
                FType = FunctionType.SerialPort,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
            };
        }

        /// <summary>
        /// Edit mode works on the Clone result. A non-null OrgModel makes save update the stored
        /// step.
        /// </summary>
        public void EditModel(FunctionSerialModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionSerialModel)amodel.Clone();

            // Checks the host this step targets and unchecks all other clients.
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

            // Null and empty are both refused, for the port name and for the content.
            if (string.IsNullOrEmpty(Model.PortName))
            {
                MessageBox.Show("请输入【串口】");
                return;
            }

            if (string.IsNullOrEmpty(Model.Content))
            {
                MessageBox.Show("请输入【发送数据】");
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
