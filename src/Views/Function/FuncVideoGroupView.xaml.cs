/*
 * Window for the video group list that lets the user reorder rows by holding left Shift and
 * dragging one row onto another. The mouse-down handler starts a move drag carrying the row's
 * item. The drop handler finds the target row index, moves the item within the project's video
 * group list and saves the project. The button handler cancels any pending grid edit.
 */
using Common.Models.Client;
using ZalvaTec.Manager;
using ZalvaTec.ViewModels.Function;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.Views.Function
{
    /// <summary>
    /// FuncVideoGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class FuncVideoGroupView : Window
    {
        public FuncVideoGroupView()
        {
            DataContext = new FuncVideoGroupViewModel();
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 防止删除最后一条时，提示：对数据项的编辑事务处于活动状态，并且没有提交或回滚。必须先将其关闭。
            groupDataGrid.CancelEdit();
        }

       
        private void groupDataGrid_Drop(object sender, DragEventArgs e)
        {
            // 如果一个对象是可以拖放的，会包含ClientVideoGroupModel的eventArgs.Data.GetData对象

            ClientVideoGroupModel dataItem = e.Data.GetData(typeof(ClientVideoGroupModel)) as ClientVideoGroupModel;
            if (dataItem is not null)
            {
                int index;
                // The index stays 0 when the drop is not over a row, so such a drop moves the item
                // to the top.
                GetGroupDropIndex(sender, e, out index);
                // Remove then Insert at the target index. With [A,B,C,D], dragging A onto C (index
                // 2) gives [B,C,D] after removal and [B,C,A,D] after insertion, so a downward move
                // lands after the target row.
                ProjectManager.Instance.Project.VideoGroupList.Remove(dataItem);
                ProjectManager.Instance.Project.VideoGroupList.Insert(index, dataItem);
                // The project is saved after every drop that carried a group item.
                ProjectManager.Instance.Save(true);
            }
        }


        private void groupDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only left Shift starts a drag; without it the click behaves as a normal grid click.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                // 确定哪个DataGridRow被拖放
                DataGridRow draggedItem = ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) as DataGridRow;

                if (draggedItem is not null)
                {
                    // 发起拖放操作
                    DragDrop.DoDragDrop(draggedItem, draggedItem.Item, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// 获得被拖放到XAML的位置
        /// </summary>
        private void GetGroupDropIndex(object sender, DragEventArgs e, out int index)
        {
            // Stays 0 when the pointer is not over any row.
            index = 0;

            DataGrid groupDataGrid = sender as DataGrid;

            // 为放下操作识别出目标DataGridRow
            DataGridRow targetItem = ItemsControl.ContainerFromElement(groupDataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (targetItem is not null)
            {
                // 确定它的索引(为了拖动/删除/重新插入操作)
                index = groupDataGrid.ItemContainerGenerator.IndexFromContainer(targetItem);
            }
        }
    }
}
