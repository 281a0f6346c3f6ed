/*
 * A window for editing the project's groups, bound to GroupViewModel. Pressing a row with left
 * Shift held starts a drag that carries that row's GroupModel. Dropping it on a row removes the
 * group from the project's group list, puts it back at that row's index, and saves the project.
 */
using Common.Models;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace ZalvaTec.Views
{
    /// <summary>
    /// GroupView.xaml 的交互
    /// </summary>
    public partial class GroupView : Window
    {
        public GroupView()
        {
            this.DataContext = new ViewModels.GroupViewModel();
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Throws away any cell edit still in progress in the group grid.
            groupDataGrid.CancelEdit();
        }

        private void groupDataGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click on the grid's empty area hits the ScrollViewer rather than a row, and clears
            // the selection.
            if (e.OriginalSource is ScrollViewer)
            {
                (sender as DataGrid).UnselectAll();
            }
        }

        private void groupDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                DataGridRow row = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (row != null)
                {
                    DragDrop.DoDragDrop(row, row.Item, DragDropEffects.Move);
                }
            }
        }

        private void groupDataGrid_Drop(object sender, DragEventArgs e)
        {
            // Only a dragged GroupModel is acted on; other drag data is ignored.
            GroupModel dragGroupModel = e.Data.GetData(typeof(GroupModel)) as GroupModel;

            if (dragGroupModel != null)
            {
                int index;
                GetGroupDropIndex(sender, e, out index);

                // Remove then Insert reorders: in [A,B,C], dropping A on C (index 2) gives [B,C]
                // and then [B,C,A].
                ProjectManager.Instance.Project.GroupList.Remove(dragGroupModel);
                ProjectManager.Instance.Project.GroupList.Insert(index, dragGroupModel);
                ProjectManager.Instance.Save(true);
            }
        }

        private void GetGroupDropIndex(object sender, DragEventArgs e, out int index)
        {
            // Stays 0 when the drop is not on a row, so the group moves to the front of the list.
            index = 0;
            DataGrid dataGrid = sender as DataGrid;
            DataGridRow row = ItemsControl.ContainerFromElement(dataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (row != null)
            {
                index = dataGrid.ItemContainerGenerator.IndexFromContainer(row);
            }
        }
    }
}
