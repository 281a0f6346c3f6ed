using Common;
using Common.Models;
using Common.Models.Function;
using ZalvaTec.Manager;
using System.Windows;
using static Common.Models.Function.FunctionBaseModel;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Dialog view model for a UDP or TCP send to any device; FType picks the protocol.
    /// </summary>
    public class FuncUdpViewModel : BaseViewModel
    {
        public FunctionUdpModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private FunctionUdpModel model;

        private FunctionUdpModel OrgModel;

        private CommandCollectionModel CommandCollection;

        /// <summary>
        /// New steps start as Udp with the configured default delay.
        /// </summary>
        public FuncUdpViewModel(CommandCollectionModel ccm)
        {
            CommandCollection = ccm;
            Model = new FunctionUdpModel()
            {
                FType = FunctionType.Udp,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
            };
        }

        /// <summary>
        /// Unlike the host-based dialogs, editing here checks no client, because the target address
        /// is held in the model.
        /// </summary>
        public void EditModel(FunctionUdpModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionUdpModel)amodel.Clone();
        }

        public override void OnSaveCommand(Window window)
        {
            if (!ValidateModel(Model))
            {
                return;
            }

            // Content is required in both text and hex modes.
            if (string.IsNullOrEmpty(Model.Content))
            {
                MessageBox.Show("请输入正确的【发送数据】");
                return;
            }

            if (Model.IsHex)
            {
                // The step runs the same conversion; bad hex is refused here, not only logged at run time.
                try
                {
                    // The result is discarded; the call only matters if it throws.
                    Helper.HexStrToByte(Model.Content);
                }
                catch
                {
                    MessageBox.Show("请输入正确的【16进制数据】");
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
    }
}
