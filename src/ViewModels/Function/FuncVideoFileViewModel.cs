/*
 * Drives the video-file page: users toggle groups open, select files, add, replace, delete or move
 * files between groups, and edit each file's timeline commands. Both selection handlers set the
 * shared curGroupModel and curClientVideoModel, which the move, delete and timeline commands then
 * act on, so a file must be selected first. Files are picked with a dialog and stored by their
 * path relative to the app data resources folder. Each change to the project is followed by
 * ProjectManager.Instance.Save(true).
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Models;
using Common.Models.Client;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using ZalvaTec.Views.Function;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.ViewModels.Function
{
    public class FuncVideoFileViewModel : ObservableObject
    {
        public ICommand GSelectionChangedCommand { get; }

        public ICommand VSelectionChangedCommand { get; }

        public ICommand NewGroupCommand { get; }

        public ICommand NewFileCommand { get; }

        public ICommand EditFileCommand { get; }

        public ICommand DeleteFileCommand { get; }

        public ICommand MoveFileCommand { get; }

        public ICommand NewTimeLineCommand { get; }

        public ICommand EditTimeLineCommand { get; }

        public ICommand DeleteTimeLineCommand { get; }

        public ICommand OpenVideoMenuCommand { get; }

        public ClientVideoModel CurClientVideoModel
        {
            get => curClientVideoModel;
            set => SetProperty(ref curClientVideoModel, value);
        }

        /// <summary>
        /// Becomes true once a file is selected in OnVSelectionChangedCommand; nothing here sets it
        /// back to false.
        /// </summary>
        public bool TimeLineMenuEnabled
        {
            get => timelinemenuenabled;
            set => SetProperty(ref timelinemenuenabled, value);
        }

        public ObservableCollection<ContextMenuModel> GroupMenus { get; set; } = new ObservableCollection<ContextMenuModel>();

        public List<ClientVideoModel> SelectClientVideoModels = new List<ClientVideoModel>();

        /// <summary>
        /// Group of the file last selected, or the group row last clicked; move and delete use it
        /// as the source list.
        /// </summary>
        private ClientVideoGroupModel curGroupModel;

        private ClientVideoModel curClientVideoModel;

        private bool timelinemenuenabled;

        public FuncVideoFileViewModel()
        {
            // Clears the selection flag on every file in every group, so no file shows as selected
            // when the page opens.
            foreach (var item in ProjectManager.Instance.Project.VideoGroupList)
            {
                foreach (var i in item.VideoList)
                {
                    i.IsSelected = false;
                }
            }
            this.NewGroupCommand = new RelayCommand(OnNewGroupCommand);
            this.NewFileCommand = new RelayCommand<ClientVideoGroupModel>(OnNewFileCommand);
            this.EditFileCommand = new RelayCommand<ClientVideoModel>(OnEditFileCommand);
            this.DeleteFileCommand = new RelayCommand<object>(OnDeleteFileCommand);
            this.MoveFileCommand = new RelayCommand<object>(OnMoveFileCommand);

            this.OpenVideoMenuCommand = new RelayCommand(OnOpenVideoMenuCommand);
   
            this.NewTimeLineCommand = new RelayCommand(OnNewTimeLineCommand);
            this.EditTimeLineCommand = new RelayCommand<ClientVideoTimelineCommandModel>(OnEditTimeLineCommand);
            this.DeleteTimeLineCommand = new RelayCommand<object>(OnDeleteTimeLineCommand);

            this.VSelectionChangedCommand = new RelayCommand<object>(OnVSelectionChangedCommand);
            this.GSelectionChangedCommand = new RelayCommand<object>(OnGSelectionChangedCommand);
        }

        /// <summary>
        /// Clicking a group row toggles that group between Visible and Collapsed and saves; the
        /// grid's SelectedIndex is used as the index into VideoGroupList, so the rows must be in
        /// the list's order.
        /// </summary>
        private void OnGSelectionChangedCommand(object obj)
        {
            DataGrid g = obj as DataGrid;

            if (g.SelectedItem == null)
            {
                return;
            }

            curGroupModel = g.SelectedItem as ClientVideoGroupModel;

            ProjectModel pm = ProjectManager.Instance.Project;
            Visibility v = pm.VideoGroupList[g.SelectedIndex].IsVisibility;

            pm.VideoGroupList[g.SelectedIndex].IsVisibility = v == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            ProjectManager.Instance.Save(true);
        }

        /// <summary>
        /// The grid's Tag must hold the group that grid lists; it becomes curGroupModel when the
        /// selected file is found.
        /// </summary>
        private void OnVSelectionChangedCommand(object sender)
        {
            DataGrid d = (DataGrid)sender;
            if (d.SelectedItem != null)
            {
                CurClientVideoModel = d.SelectedItem as ClientVideoModel;
                // Matches by UUID across all groups, so only files with the selected UUID are
                // flagged and every other file in every group is cleared, even though each group
                // has its own grid.
                foreach(ClientVideoGroupModel group in ProjectManager.Instance.Project.VideoGroupList)
                {
                    foreach (ClientVideoModel item in group.VideoList)
                    {
                        if (item.UUID == ((ClientVideoModel)d.SelectedItem).UUID)
                        {
                            item.IsSelected = true;
                            curGroupModel = (ClientVideoGroupModel)d.Tag;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                    }
                }

                TimeLineMenuEnabled = true;
            }
        }

        /// <summary>
        /// obj must be a ClientVideoGroupModel, such as the Tag of an entry built by
        /// OnOpenVideoMenuCommand; picking the file's own group does nothing.
        /// </summary>
        private void OnMoveFileCommand(object obj)
        {
            ClientVideoGroupModel newcgm = obj as ClientVideoGroupModel;
            if (newcgm.Id != this.curGroupModel.Id)
            {
                // The file is added to the target before it is removed from curGroupModel, so it
                // sits in at least one list throughout.
                newcgm.VideoList.Add(this.curClientVideoModel);
                this.curGroupModel.VideoList.Remove(this.curClientVideoModel);
                ProjectManager.Instance.Save(true);
            }
        }

        private void OnDeleteTimeLineCommand(object obj)
        {
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                DataGrid d = obj as DataGrid;
                // Walks SelectedItems from the end: removing an item from the bound list can also
                // drop it from SelectedItems, and a forward loop would then skip entries.
                for (int i = d.SelectedItems.Count - 1; i >= 0; i--)
                {
                    ClientVideoTimelineCommandModel item = d.SelectedItems[i] as ClientVideoTimelineCommandModel;
                    curClientVideoModel.VideoTimelineCommandList.Remove(item);
                }

                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// Opens the timeline dialog for the current file with the chosen entry loaded for editing;
        /// ShowDialog blocks until it closes.
        /// </summary>
        private void OnEditTimeLineCommand(ClientVideoTimelineCommandModel model)
        {
            if (model == null)
                return;

            FuncVideoFileTimeLineView view = new FuncVideoFileTimeLineView(CurClientVideoModel);
            view.EditModel(model);
            view.ShowDialog();
        }

        /// <summary>
        /// Same dialog without a preloaded entry, for adding a timeline command to
        /// CurClientVideoModel.
        /// </summary>
        private void OnNewTimeLineCommand()
        {
            FuncVideoFileTimeLineView view = new FuncVideoFileTimeLineView(CurClientVideoModel);
            view.ShowDialog();
        }

        private void OnDeleteFileCommand(object obj)
        {
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                DataGrid d = obj as DataGrid;
                for (int i = d.SelectedItems.Count - 1; i >= 0; i--)
                {

                    ClientVideoModel item = d.SelectedItems[i] as ClientVideoModel;
                    // Deletion goes through VideoManager against curGroupModel's list, so the
                    // selected rows must belong to the group last selected.
                    VideoManager.Instance.DeleteVideoFile(curGroupModel.VideoList, item);
                }

                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// Replaces the file of model with one picked from the resources folder; a pick outside it
        /// is ignored without a message.
        /// </summary>
        private void OnEditFileCommand(ClientVideoModel model)
        {
            string resourcesdir = Helper.AppDataPath("ZalvaTec") + @"\www\resources";

            // FilterIndex is 1-based, so the dialog opens on the video filter.
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = resourcesdir,
                ValidateNames = true,
                CheckFileExists = true,
                CheckPathExists = true,
                FilterIndex = 1,
                Filter = "视频文件|*.mp4|图像文件|*.bmp;*.jpg;*.jpeg;*.png|所有文件|*.*",
                RestoreDirectory = true
            };
            if (openFileDialog.ShowDialog() == true)
            {
                // Only files under the resources folder are taken; the path is stored relative to
                // that folder, e.g. "C:\Data\ZalvaTec\www\resources\a\b.mp4" becomes "\a\b.mp4".
                if (Path.GetDirectoryName(openFileDialog.FileName).StartsWith(resourcesdir, StringComparison.OrdinalIgnoreCase))
                {
                    string strPath = openFileDialog.FileName.Replace(Helper.AppDataPath("ZalvaTec") + @"\www\resources", "");
                    // The relative path is stored as UTF-8 bytes, e.g. "\a\b.mp4" becomes 8 bytes.
                    model.FileName = Encoding.UTF8.GetBytes(strPath);

                    ProjectManager.Instance.Save(true);
                }
            }
        }

        private void OnNewFileCommand(ClientVideoGroupModel model)
        {
            // The group comes from the command parameter, so files are added to the group whose
            // menu was used, not to the last selected one, and the selected file keeps its group.
            try
            {
                string resourcesdir = Helper.AppDataPath("ZalvaTec") + @"\www\resources";

                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    InitialDirectory = resourcesdir,
                    ValidateNames = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    FilterIndex = 0,
                    Multiselect = true,
                    Filter = "视频文件|*.mp4|图像文件|*.bmp;*.jpg;*.jpeg;*.png|所有文件|*.*",
                    RestoreDirectory = true
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    // Each picked file is checked on its own: files outside the resources folder
                    // are skipped while the rest are still added.
                    foreach (var file in openFileDialog.FileNames)
                    {
                        if (Path.GetDirectoryName(file).StartsWith(resourcesdir, StringComparison.OrdinalIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(file))
                            {
                                string convertedPath = file.Replace(Helper.AppDataPath("ZalvaTec") + @"\www\resources", "");

                                // Hands the clicked group's list and the relative path to
                                // VideoManager for each accepted file.
                                VideoManager.Instance.NewVideoFile(model.VideoList, convertedPath);
                            }
                        }
                    }
                    // Saves once after the loop, even if every file was skipped.
                    ProjectManager.Instance.Save(true);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; files added before a failure in the loop
                // remain in the list, but this handler does not save them.
                DebugManager.Instance.LogErrorOutput(ex.Message);
            }
        }

        /// <summary>
        /// Group creation is left to the modal FuncVideoGroupView; nothing here touches the group
        /// list.
        /// </summary>
        private void OnNewGroupCommand()
        {
            FuncVideoGroupView view = new FuncVideoGroupView();
            view.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the move-to menu: one entry per group, named from its UTF-8 name bytes,
        /// disabled for the group that holds the selected file, each wired to MoveFileCommand with
        /// the group in Tag.
        /// </summary>
        private void OnOpenVideoMenuCommand()
        {
            GroupMenus.Clear();

            foreach (ClientVideoGroupModel gm in ProjectManager.Instance.Project.VideoGroupList)
            {
                // Looks up the group holding the selected file by UUID, so a file must be selected
                // before the menu opens.
                VideoManager.Instance.SearchVideoModelUUID(curClientVideoModel.UUID, out ClientVideoGroupModel curcgm, out _);

                ContextMenuModel qm = new ContextMenuModel
                {
                    Name = Encoding.UTF8.GetString(gm.Name),
                    IsEnabled = (gm.Id == curcgm.Id) ? false : true,
                    Command = this.MoveFileCommand,
                    Tag = gm,
                };
                GroupMenus.Add(qm);
            }
        }
    }
}
