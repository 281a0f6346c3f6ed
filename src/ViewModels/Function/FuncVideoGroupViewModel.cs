using Common.Models.Client;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Video group dialog: adds, renames, merges and deletes the project's video groups through
    /// VideoManager, which does not save, so every change is saved here.
    /// </summary>
    public class FuncVideoGroupViewModel : ObservableObject
    {
        public ICommand NewGroupCommand { get; }

        public ICommand UpdateGroupCommand { get; }

        public ICommand CombineGroupCommand { get; }

        public ICommand DeleteGroupCommand { get; }

        /// <summary>
        /// 新组名或改名后的组名
        /// </summary>
        public string GroupName
        {
            get => groupName;
            set => SetProperty(ref groupName, value);
        }

        private string groupName;

        public FuncVideoGroupViewModel()
        {
            NewGroupCommand = new RelayCommand(OnNewGroupCommand);
            // Rename and merge receive the grid itself so they can read its selection. Delete
            // receives the row's group.
            UpdateGroupCommand = new RelayCommand<DataGrid>(OnUpdateGroupCommand);
            CombineGroupCommand = new RelayCommand<DataGrid>(OnCombineGroupCommand);
            DeleteGroupCommand = new RelayCommand<ClientVideoGroupModel>(OnDeleteGroupCommand);
        }

        private void OnNewGroupCommand()
        {
            // NewVideoGroup refuses an empty name and a name already in use.
            if (!VideoManager.Instance.NewVideoGroup(GroupName))
            {
                MessageBox.Show("【组名】为空或已存在");
                return;
            }

            // The name box is cleared only after success, so a refused name stays in place for
            // correction.
            GroupName = null;
            ProjectManager.Instance.Save(true);
        }

        private void OnUpdateGroupCommand(DataGrid dataGrid)
        {
            // This also covers the case where nothing is selected, because null fails the type
            // pattern.
            if (dataGrid.SelectedItem is not ClientVideoGroupModel group)
            {
                MessageBox.Show("请选择要改名的组");
                return;
            }

            // A non-null string is the error message to show. Null means the rename succeeded.
            string error = VideoManager.Instance.UpdateVideoGroup(GroupName, group.Id);
            if (error != null)
            {
                MessageBox.Show(error);
                return;
            }

            GroupName = null;
            ProjectManager.Instance.Save(true);
        }

        private void OnCombineGroupCommand(DataGrid dataGrid)
        {
            // The files of every selected group go into the first selected one.
            var list = new ObservableCollection<ClientVideoGroupModel>();
            foreach (ClientVideoGroupModel group in dataGrid.SelectedItems)
            {
                list.Add(group);
            }

            // False means the selection is too small to merge, and nothing is saved.
            if (!VideoManager.Instance.CombineGroup(list))
            {
                MessageBox.Show("请选择两个以上的组");
                return;
            }

            ProjectManager.Instance.Save(true);
        }

        private void OnDeleteGroupCommand(ClientVideoGroupModel group)
        {
            // Anything but Yes keeps the group and skips the save.
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                VideoManager.Instance.DeleteGroup(group);
                ProjectManager.Instance.Save(true);
            }
        }
    }
}
