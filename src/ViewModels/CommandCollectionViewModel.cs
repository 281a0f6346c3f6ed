using Common.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace ZalvaTec.ViewModels
{

    /// <summary>
    /// Editor for one command collection, used both to create a new one and, after EditModel, to
    /// edit a copy of an existing one.
    /// </summary>
    public class CommandCollectionViewModel : ObservableObject
    {
        /// <summary>
        /// Null means a new collection is being created; otherwise it is the original that the
        /// edited clone replaces on save.
        /// </summary>
        private CommandCollectionModel OrgModel;
        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        public ICommand DeleteStopListCommand { get; }
        public ICommand DeleteRunListCommand { get; }
        public ICommand AddStopListCommand { get; }
        public ICommand AddRunListCommand { get; }

        private CommandCollectionModel model = new CommandCollectionModel();
        public CommandCollectionModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }
        public CommandCollectionViewModel()
        {
            // Called before the group list is read below.
            ProjectManager.Instance.MakeCloneGroupList();
            SaveCommand = new RelayCommand<Window>(OnSaveCommand);
            CancelCommand = new RelayCommand<Window>(OnCancelCommand);
            AddStopListCommand = new RelayCommand<CommandCollectionModel>(OnAddStopListCommand);
            AddRunListCommand = new RelayCommand<CommandCollectionModel>(OnAddRunListCommand);
            DeleteStopListCommand = new RelayCommand<object>(OnDeleteStopListCommand);
            DeleteRunListCommand = new RelayCommand<object>(OnDeleteRunListCommand);
            // Disables every command whose UUID equals this collection's, so a collection cannot
            // be added to its own run or stop list.
            foreach (var group in ProjectManager.Instance.CloneGroupList)
            {
                foreach (var item in group.CommandList)
                {
                    item.IsEnabled = item.UUID != Model.UUID;
                }
            }
        }

        private void OnDeleteStopListCommand(object sender)
        {
            DataGrid dataGrid = (DataGrid)sender;
            // Iterates backwards so removing items, which can shrink the selection, does not skip
            // any selected entries.
            for (int i = dataGrid.SelectedItems.Count - 1; i >= 0; i--)
            {
                Model.StopCommandList.Remove(dataGrid.SelectedItems[i].ToString());
            }
        }

        private void OnDeleteRunListCommand(object sender)
        {
            DataGrid dataGrid = (DataGrid)sender;
            for (int i = dataGrid.SelectedItems.Count - 1; i >= 0; i--)
            {
                Model.RunningCommandList.Remove(dataGrid.SelectedItems[i].ToString());
            }
        }

        /// <summary>
        /// Adds the chosen command's name to the run list only if it is not already there; names
        /// are compared exactly.
        /// </summary>
        private void OnAddRunListCommand(CommandCollectionModel model)
        {
            bool has = false;
            foreach (string name in Model.RunningCommandList)
            {
                if (name == model.CommandName)
                {
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                Model.RunningCommandList.Add(model.CommandName);
            }
        }

        private void OnAddStopListCommand(CommandCollectionModel model)
        {
            bool has = false;
            foreach (string name in Model.StopCommandList)
            {
                if (name == model.CommandName)
                {
                    has = true;
                    break;
                }
            }
            if (!has)
            {
                Model.StopCommandList.Add(model.CommandName);
            }
        }

        private void OnCancelCommand(Window window)
        {
            window.Close();
        }

        /// <summary>
        /// Checks run in this order: data annotations, name uniqueness, then group selection; the
        /// first failure shows one message and nothing is saved.
        /// </summary>
        private void OnSaveCommand(Window window)
        {
            List<System.ComponentModel.DataAnnotations.ValidationResult> errors = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            Validator.TryValidateObject(Model, new ValidationContext(Model), errors, true);
            if (errors.Count > 0)
            {
                MessageBox.Show(errors[0].ErrorMessage);
                return;
            }
            // When editing, the name may stay the same; it is rejected only if changed to a name
            // that already exists.
            if (OrgModel != null && Model.CommandName != OrgModel.CommandName && CommandManager.Instance.SearchCommandName(Model.CommandName))
            {
                MessageBox.Show("【指令名】已经存在。");
                return;
            }
            if (OrgModel == null && CommandManager.Instance.SearchCommandName(Model.CommandName))
            {
                MessageBox.Show("【指令名】已经存在。");
                return;
            }
            // A negative GroupId means no group has been chosen yet.
            if (model.GroupId < 0)
            {
                MessageBox.Show("请选择【组】");
                return;
            }
            if (OrgModel != null)
            {
                // In edit mode the clone replaces the original in whichever group holds its UUID;
                // GroupId is not used here, so a changed group does not move the collection.
                foreach (var group in ProjectManager.Instance.Project.GroupList)
                {
                    for (int i = 0; i < group.CommandList.Count; i++)
                    {
                        if (group.CommandList[i].UUID == OrgModel.UUID)
                        {
                            group.CommandList[i] = Model;
                            break;
                        }
                    }
                }
            }
            else
            {
                // A new collection is added to every group whose Id matches GroupId.
                foreach (var group in ProjectManager.Instance.Project.GroupList)
                {
                    if (group.Id == Model.GroupId)
                    {
                        group.CommandList.Add(Model);
                    }
                }
            }
            ProjectManager.Instance.Save(true);
            window.Close();
        }

        /// <summary>
        /// Edits a clone so that cancelling leaves the original unchanged; the enable pass is
        /// repeated because the UUID is now the edited collection's.
        /// </summary>
        public void EditModel(CommandCollectionModel ccmodel)
        {
            OrgModel = ccmodel;
            Model = (CommandCollectionModel)OrgModel.Clone();
            foreach (var group in ProjectManager.Instance.CloneGroupList)
            {
                foreach (var item in group.CommandList)
                {
                    item.IsEnabled = item.UUID != Model.UUID;
                }
            }
        }

        public void SelectedGroup(GroupModel group)
        {
            Model.GroupId = group.Id;
        }
    }
}
