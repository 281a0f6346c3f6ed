/*
 * Backs the dialog that adds or edits a web function in a command collection: EditModel clones the
 * original, checking a client copies its IP into Model, and save validates, updates or adds the
 * function, saves the project and closes the window.
 */
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using static Common.Models.Function.FunctionBaseModel;
using static ZalvaTec.Manager.ProjectManager;

namespace ZalvaTec.ViewModels.Function
{
    public class FuncWebViewModel : BaseViewModel
    {
        public FunctionWebModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        public ObservableCollection<ComboxModel> Controls
        {
            get => controls;
            set => SetProperty(ref controls, value);
        }

        private FunctionWebModel model;

        /// <summary>
        /// Original when editing, null when adding; it selects update over add in OnSaveCommand.
        /// </summary>
        private FunctionWebModel OrgModel;

        private ObservableCollection<ComboxModel> controls;

        private readonly CommandCollectionModel CommandCollection;

        public void EditModel(FunctionWebModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionWebModel)amodel.Clone();

            MakeChecked(Model.IP);
        }

        public FuncWebViewModel(CommandCollectionModel ccm)
        {
            this.CommandCollection = ccm;

            this.Model = new FunctionWebModel()
            {
                FType = FunctionType.Web,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
            };
        }

        public override void OnSaveCommand(Window view)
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

            view.Close();
        }

        /// <summary>
        /// Closes without writing anything back; edits lived only on the clone in Model.
        /// </summary>
        public override void OnCancelCommand(Window view)
        {
            view.Close();
        }

        public override void OnCheckCommand(ClientModel item)
        {
            if (item.IsChecked)
                return;

            MakeChecked(item.IP);
        }

        /// <summary>
        /// Instance is ProjectManager.Instance through the static using. Checks matching clients,
        /// unchecks the rest and copies a match's IP into Model; with no match Model.IP keeps its
        /// value.
        /// </summary>
        public void MakeChecked(string ip)
        {
            foreach (ClientModel client in Instance.Project.ClientList)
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
