using Common.Models;
using Common.Models.Function;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using static Common.Models.Function.FunctionBaseModel;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Dialog view model for a step that runs another command set, picked from a copy of the groups
    /// in which this set, and every set that already calls it, is disabled.
    /// </summary>
    public class FuncRunCommandCollectionViewModel : BaseViewModel
    {
        public FunctionRunCommandCollectionModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private FunctionRunCommandCollectionModel model;

        private FunctionRunCommandCollectionModel OrgModel;

        private CommandCollectionModel CommandCollection;

        /// <summary>
        /// The copy of the project's groups; IsSelected marks the picked set.
        /// </summary>
        public ObservableCollection<GroupModel> GroupList { get; }

        public FuncRunCommandCollectionViewModel(CommandCollectionModel ccm)
        {
            CommandCollection = ccm;
            // This must run before CloneGroupList is read, because GroupList is that copy.
            ProjectManager.Instance.MakeCloneGroupListForRunFunction(ccm);
            GroupList = ProjectManager.Instance.CloneGroupList;
            // Clears IsSelected on every command in the copy, so nothing starts picked in add
            // mode.
            MakeSelected(null);

            Model = new FunctionRunCommandCollectionModel()
            {
                FType = FunctionType.RunCMD,
                Delay = ConfigManager.Instance.Config.DefaultCommandDelay,
            };
        }

        /// <summary>
        /// Edit mode works on the Clone result. A non-null OrgModel makes save update instead of
        /// add.
        /// </summary>
        public void EditModel(FunctionRunCommandCollectionModel amodel)
        {
            this.OrgModel = amodel;
            this.Model = (FunctionRunCommandCollectionModel)amodel.Clone();

            // Reselects the stored set by UUID. If that set is not in the copy, nothing is
            // selected and save asks for a choice again.
            MakeSelected(Model.CommandUUID);
        }

        public override void OnSaveCommand(Window window)
        {
            if (!ValidateModel(Model))
            {
                return;
            }

            // A set that is selected but disabled counts as no choice.
            var command = GroupList.SelectMany(g => g.CommandList).FirstOrDefault(c => c.IsSelected && c.IsEnabled);
            if (command == null)
            {
                MessageBox.Show("请选择【指令】");
                return;
            }

            // The name is stored along with the UUID, so the step keeps the name it had at save
            // time.
            Model.CommandUUID = command.UUID;
            Model.CommandName = command.CommandName;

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
        /// Selects the command whose UUID equals uuid and clears all others. Passing null clears
        /// every command whose UUID is set.
        /// </summary>
        private void MakeSelected(string uuid)
        {
            foreach (var command in GroupList.SelectMany(g => g.CommandList))
            {
                command.IsSelected = command.UUID == uuid;
            }
        }
    }
}
