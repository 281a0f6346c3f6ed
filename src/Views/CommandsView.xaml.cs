/*
 * Code-behind for a page whose grids show groups, command sets and the current command set's
 * functions, passing selection and menu events on to CommandsViewModel commands and handling
 * drag-and-drop itself. Pressing a command or function row with left Shift held starts a drag that
 * carries the row's item, and the drop handlers tell the payload apart by type:
 * CommandCollectionModel for a command set, JObject for a function. Drops move command sets
 * between or within groups and move functions within or between command sets. They edit the shared
 * project in place, find groups through CommandManager.Instance by group id, and call
 * ProjectManager.Instance.Save(true) after the move.
 */
using Common.Models;
using Common.Models.Function;
using ZalvaTec.Manager;
using CommandManager = ZalvaTec.Manager.CommandManager;
using ZalvaTec.Models;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// CommandsView.xaml 的交互
    /// </summary>
    public partial class CommandsView : Page
    {
        /// <summary>
        /// Holds the first column's width while the left panel is collapsed, so Button_Click can
        /// restore the width the user had.
        /// </summary>
        private GridLength originalWidth;
        public CommandsViewModel viewModel = null;
        public CommandsView()
        {
            // The view model is created and set as DataContext before InitializeComponent, so XAML
            // bindings resolve against it as soon as they are built.
            viewModel = new CommandsViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
        }
        
        #region 事件

        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            // Sets IsVisibility to Visible on every group in the project; CloseButton_Click does
            // the same with Collapsed.
            for (int i = 0; i < ProjectManager.Instance.Project.GroupList.Count; i++)
            {
                ProjectManager.Instance.Project.GroupList[i].IsVisibility = Visibility.Visible;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < ProjectManager.Instance.Project.GroupList.Count; i++)
            {
                ProjectManager.Instance.Project.GroupList[i].IsVisibility = Visibility.Collapsed;
            }
        }
        private void GetExpander(DependencyObject parent, bool isExpanded)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child.GetValue(NameProperty).ToString() == "GroupExpander")
                {
                    (child as Expander).IsExpanded = isExpanded;
                    Console.WriteLine((child as Expander).Tag);
                }

                GetExpander(child, isExpanded);
            }

        }

        #region 事件-分组拖拽

        /// <summary>
        /// 分组拖拽结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GroupDataGrid_Drop(object sender, DragEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // Only a dragged command set is handled here; any other payload is ignored.
            CommandCollectionModel dragCommandCollectionModel = e.Data.GetData(typeof(CommandCollectionModel)) as CommandCollectionModel;
            if (dragCommandCollectionModel!=null)
            {
                DataGridRow row = ItemsControl.ContainerFromElement(dataGrid, e.OriginalSource as DependencyObject) as DataGridRow;

                // A drop that lands outside any group row does nothing.
                if (row != null)
                {
                    GroupModel dropGroupModel = row.Item as GroupModel;
                    // Dropping a set on the group it already belongs to changes nothing and saves
                    // nothing; otherwise the set is appended to the end of the target group's
                    // list.
                    if (dragCommandCollectionModel.GroupId != dropGroupModel.Id)
                    {
                        // The old group is looked up by the set's current GroupId, so this has to
                        // run before GroupId is reassigned below.
                        var commandGM= CommandManager.Instance.SearchGroupModelWithGid(dragCommandCollectionModel.GroupId);
                        commandGM.CommandList.Remove(dragCommandCollectionModel);

                        dragCommandCollectionModel.GroupId = dropGroupModel.Id;
                        dropGroupModel.CommandList.Add(dragCommandCollectionModel);
                        ProjectManager.Instance.Save(true);
                    }
                }

            }
        }

        #endregion

        #region 事件-指令拖拽
        private void commandDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Without left Shift a press is an ordinary click that selects the row; with it,
            // DoDragDrop runs until the drop ends and carries the row's item as the data.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                DataGridRow row = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (row != null)
                {
                    DragDrop.DoDragDrop(row, row.Item, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// 指令拖入结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void commandDataGrid_Drop(object sender, DragEventArgs e)
        {
            Console.WriteLine("commandDataGrid_Drop");
            CommandCollectionModel dragCommandCollectionModel = e.Data.GetData(typeof(CommandCollectionModel)) as CommandCollectionModel;
            // The drop carries either a command set being moved or a function item read as
            // JObject, and each case has its own branch.
            JObject dragFunctionData = e.Data.GetData(typeof(JObject)) as JObject;
            if (dragCommandCollectionModel != null)
            {
                GroupModel dropGroupModel;
                CommandCollectionModel dropCommandCollectionModel;
                int index;
                // On the group grid the index stays 0, so the set goes to the top of that group;
                // on a command row it is inserted at that row's index, e.g. dropping on the third
                // row gives index 2.
                GetCommandDropIndex(sender, e, out dropGroupModel, out dropCommandCollectionModel, out index);

                if (dropGroupModel != null)
                {
                    var commandGM = CommandManager.Instance.SearchGroupModelWithGid(dragCommandCollectionModel.GroupId);
                    // Removing before inserting makes a move within one group a reorder: in
                    // [A,B,C], dropping A on C (index 2) gives [B,C] and then [B,C,A].
                    commandGM.CommandList.Remove(dragCommandCollectionModel);
                    dragCommandCollectionModel.GroupId = dropGroupModel.Id;
                    dropGroupModel.CommandList.Insert(index, dragCommandCollectionModel);
                }

                // The project is saved even when no target group was found.
                ProjectManager.Instance.Save(true);
            }
            else if (dragFunctionData != null)
            {
                GroupModel dropGroupModel;
                CommandCollectionModel dropCommandCollectionModel;
                int index;
                GetCommandDropIndex(sender, e, out dropGroupModel, out dropCommandCollectionModel, out index);

                if (dropGroupModel != null)
                {
                    // The JObject is turned into a FunctionBaseModel only to read its UUID, which
                    // finds the command set that currently holds the function.
                    var dragFunctionModel = JsonConvert.DeserializeObject<FunctionBaseModel>(dragFunctionData.ToString());
                    var commandModel = CommandManager.Instance.SearchCommandModelWithFUUID(dragFunctionModel.UUID);
                    if (commandModel != null )
                    {
                        // A function dropped onto its own command set is left where it is;
                        // otherwise the same JObject is added to the end of the target set's list
                        // and removed from its source.
                        if (dropCommandCollectionModel.UUID != commandModel.UUID)
                        {
                            dropCommandCollectionModel.FunctionList.Add(dragFunctionData);
                            commandModel.FunctionList.Remove(dragFunctionData);
                        }
                    }

                }

                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// 根据鼠标拖拽结束的位置获取拖拽结束时的指令分组模型和指令模型以及放入的索引
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="dropGroupModel"></param>
        /// <param name="commandCollectionModel"></param>
        /// <param name="index"></param>
        private void GetCommandDropIndex(object sender, DragEventArgs e, out GroupModel dropGroupModel, out CommandCollectionModel commandCollectionModel, out int index)
        {
            // Each output starts empty, so a drop outside any row gives no group, no command set
            // and index 0.
            commandCollectionModel = null;
            dropGroupModel = null; 
            index = 0;

            DataGrid dataGrid = sender as DataGrid;
            DataGridRow row = ItemsControl.ContainerFromElement(dataGrid, e.OriginalSource as DependencyObject) as DataGridRow;

            if (row != null)
            {
                // The grid's XAML name decides what a row means: a group row yields only the
                // target group, while a command row yields its index, its command set and, through
                // that set's GroupId, the group holding it.
                if (dataGrid.Name == "GroupDataGrid")
                {
                    dropGroupModel = row.Item as GroupModel;
                    return;
                }
                else
                {
                    index = dataGrid.ItemContainerGenerator.IndexFromContainer(row);

                    commandCollectionModel = row.Item as CommandCollectionModel;

                    dropGroupModel = CommandManager.Instance.SearchGroupModelWithGid(commandCollectionModel.GroupId);
                }
            }
        }

        private void commandDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Handling the preview stops the grid's own scrolling; the copy raised as
            // MouseWheelEvent on the grid bubbles up from there, so an outer scrolling container
            // receives the wheel instead.
            e.Handled = true;

            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            (sender as DataGrid).RaiseEvent(eventArg);
        }
        #endregion

        #region 事件-功能拖拽
        private void functionDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same Shift-gated drag as for command rows; the drop handlers read the item as
            // JObject.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                DataGridRow row = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (row != null)
                {
                    DragDrop.DoDragDrop(row, row.Item, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// 功能拖入结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void functionDataGrid_Drop(object sender, DragEventArgs e)
        {
            Console.WriteLine("functionDataGrid_Drop");
            JObject dragData = e.Data.GetData(typeof(JObject)) as JObject;
            if (dragData != null)
            {
                int index;
                // Remove then Insert at the target row's index reorders the list: in [A,B,C,D],
                // dropping A on C (index 2) gives [B,C,D] and then [B,C,A,D], while dropping D on
                // B (index 1) gives [A,D,B,C].
                GetFunctionDropIndex(sender, e, out index);

                viewModel.CurCommandModel.FunctionList.Remove(dragData);
                viewModel.CurCommandModel.FunctionList.Insert(index, dragData);

                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// 根据鼠标拖拽结束的位置获取拖拽结束时的功能索引
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="index"></param>
        private void GetFunctionDropIndex(object sender, DragEventArgs e, out int index)
        {
            // Stays 0 when the drop is not on a row, which sends the function to the front of the
            // list.
            index = 0;
            DataGrid dataGrid = sender as DataGrid;
            DataGridRow row = ItemsControl.ContainerFromElement(dataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row != null)
            {
                index = dataGrid.ItemContainerGenerator.IndexFromContainer(row);
            }
        }

        /// <summary>
        /// Clears any selection on load, so no command set starts out selected.
        /// </summary>
        private void commandDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as DataGrid).SelectedItem = null;
        }

        private void DataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            DataGridRow row = ItemsControl.ContainerFromElement(dataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row != null)
            {
                // Clearing first leaves the right-clicked row as the only selected row, so actions
                // that read the selection see just that row.
                dataGrid.UnselectAll();
                row.IsSelected = true;

                // 防止DataGrid在右键点击后改变选中行
                e.Handled = true;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// A click on a group's name toggles that group's command list through the view model, which
        /// reads the group grid's SelectedIndex.
        /// </summary>
        private void GroupName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GroupDataGrid.SelectedItem = (sender as FrameworkElement).DataContext;
            viewModel.GSelectionChangedCommand.Execute(GroupDataGrid);
        }

        /// <summary>
        /// Selecting a command set makes it, and its group, the current ones.
        /// </summary>
        private void commandDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected command set is passed to the view model, which makes it and its group
            // current.
            viewModel.CSelectionChangedCommand.Execute((sender as DataGrid).SelectedItem);
        }

        /// <summary>
        /// Fills the "移动到" submenu with the project's groups.
        /// </summary>
        private void CommandMenu_Opened(object sender, RoutedEventArgs e)
        {
            viewModel.OpenGroupMenuCommand.Execute(null);
        }

        private void functionDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The grid itself, not its selected item, is passed to the view model command.
            viewModel.FSelectionChangedCommand.Execute(sender);
        }

        private void functionDataGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Runs just before the function grid's context menu opens, with the grid as argument.
            viewModel.OpenFunctionMenuCommand.Execute(sender);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 隐藏或显示左侧面板
            Console.WriteLine(GroupDataGrid.Width);
            // Collapsing saves the first column's width and sets both columns to 0; expanding
            // restores the saved width and sets the second column back to 4. The flag is flipped
            // afterwards, so it always describes the state just applied.
            if (viewModel.IsLeftPanelExpanded)
            {
                originalWidth = ColumnDefinition1.Width;
                ColumnDefinition1.Width = new GridLength(0);
                ColumnDefinition2.Width = new GridLength(0);
            }
            else
            {
                ColumnDefinition1.Width = originalWidth;
                ColumnDefinition2.Width = new GridLength(4);
            }
            viewModel.IsLeftPanelExpanded = !viewModel.IsLeftPanelExpanded;
        }
    }
}
