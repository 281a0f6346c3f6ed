/*
 * Backs the dialog that adds or edits a volume function in a command collection: EditModel works
 * on a clone of the original, the user checks one target client, and save validates, updates or
 * appends the function, saves the project and closes the window.
 */
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using System.Windows;
using static Common.Models.Function.FunctionBaseModel;

namespace ZalvaTec.ViewModels.Function
{
    public class FuncVolumeViewModel : BaseViewModel
    {
        public FunctionVolumeModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private FunctionVolumeModel model;

        /// <summary>
        /// Set only by EditModel; when not null, OnSaveCommand updates instead of adding.
        /// </summary>
        private FunctionVolumeModel OrgModel;

        private CommandCollectionModel CommandCollection;

        public FuncVolumeViewModel(CommandCollectionModel ccm)
        {
            CommandCollection = ccm;
            Model = new FunctionVolumeModel()
            {
                FType = FunctionType.Volume,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
            };
        }

        public void EditModel(FunctionVolumeModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionVolumeModel)amodel.Clone();

            // MakeChecked only sets check marks here; the IP already comes from the clone.
            MakeChecked(Model.IP);
        }

        public override void OnCheckCommand(ClientModel item)
        {
            if (item.IsChecked)
                return;

            // Unlike the other function dialogs, this handler writes the IP to Model itself,
            // because MakeChecked here does not.
            Model.IP = item.IP;

            MakeChecked(item.IP);
        }

        public override void OnSaveCommand(Window window)
        {
            if (!ValidateModel(Model))
            {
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
        /// Checks every client whose IP matches and unchecks the rest; an IP no client has leaves
        /// all unchecked.
        /// </summary>
        public void MakeChecked(string ip)
        {
            foreach (ClientModel client in ProjectManager.Instance.Project.ClientList)
            {
                if (client.IP == ip)
                {
                    client.IsChecked = true;
                }
                else
                {
                    client.IsChecked = false;
                }
            }
        }
    }
}
