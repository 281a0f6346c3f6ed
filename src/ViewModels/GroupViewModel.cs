using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace ZalvaTec.ViewModels
{
    /// <summary>
    /// Command-group manager: add, rename, delete and merge the project's groups, each saved at once.
    /// </summary>
    public class GroupViewModel : ObservableObject
    {
        private string groupName;

        /// <summary>
        /// The name typed for a new group or for renaming the selected one.
        /// </summary>
        public string GroupName
        {
            get => groupName;
            set => SetProperty(ref groupName, value);
        }

        public ICommand NewGroupCommand { get; }

        public ICommand RenameGroupCommand { get; }

        public ICommand DeleteGroupCommand { get; }

        public ICommand CombineGroupCommand { get; }

        public GroupViewModel()
        {
            NewGroupCommand = new RelayCommand(OnNewGroupCommand);
            RenameGroupCommand = new RelayCommand<GroupModel>(OnRenameGroupCommand);
            DeleteGroupCommand = new RelayCommand<GroupModel>(OnDeleteGroupCommand);
            CombineGroupCommand = new RelayCommand<DataGrid>(OnCombineGroupCommand);
        }

        private void OnNewGroupCommand()
        {
            // Null means the name was empty or already taken. The typed name stays so it can be
            // corrected.
            if (CommandManager.Instance.NewGroup(GroupName) == null)
            {
                MessageBox.Show("请输入【组名】，且不能与已有的组重名");
                return;
            }

            GroupName = "";
            ProjectManager.Instance.Save(true);
        }

        private void OnRenameGroupCommand(GroupModel group)
        {
            // group is null when no row is selected.
            if (group == null)
            {
                MessageBox.Show("请选择【组】");
                return;
            }

            // UpdateGroup saves by itself.
            var error = CommandManager.Instance.UpdateGroup(GroupName, group.Id);
            if (error != null)
            {
                MessageBox.Show(error);
                return;
            }

            GroupName = "";
        }

        private void OnDeleteGroupCommand(GroupModel group)
        {
            // Name is stored as UTF-8 bytes and is decoded here only for the prompt. The prompt
            // shows how many command sets are deleted with the group.
            if (MessageBox.Show("确认删除组【" + Encoding.UTF8.GetString(group.Name) + "】及其 " + group.CommandList.Count + " 条指令集?",
                "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            CommandManager.Instance.DeleteGroup(group.Id);
            ProjectManager.Instance.Save(true);
        }

        /// <summary>
        /// The selected groups are merged into the first one selected.
        /// </summary>
        private void OnCombineGroupCommand(DataGrid dataGrid)
        {
            // Items keep their SelectedItems order, so list[0] is the merge target named in the
            // prompt.
            var list = new ObservableCollection<GroupModel>(dataGrid.SelectedItems.Cast<GroupModel>());
            // Zero or one selected group leaves nothing to merge.
            if (list.Count <= 1)
            {
                MessageBox.Show("请选择两个及以上的【组】");
                return;
            }

            if (MessageBox.Show("确认将选中的 " + list.Count + " 个组合并到【" + Encoding.UTF8.GetString(list[0].Name) + "】?",
                "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
            {
                return;
            }

            // Merges only after an explicit Yes, then saves at once.
            CommandManager.Instance.CombineGroup(list);
            ProjectManager.Instance.Save(true);
        }
    }
}
