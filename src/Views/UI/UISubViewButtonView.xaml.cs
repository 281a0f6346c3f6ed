/*
 * Window for editing a sub-view button and the component list it holds. Selection changes go to
 * the view model's command. Holding Left Shift while pressing on a row starts a drag of that row's
 * item, and dropping it on the grid moves that JObject to the target row's position in the model's
 * ComponentList.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalvaTec.ViewModels.UI.Component;
using Newtonsoft.Json.Linq;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UISubViewButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UISubViewButtonView : Window
    {
        UISubViewButtonViewModel viewModel;

        public UISubViewButtonView(ObservableCollection<object> componentList)
        {
            viewModel = new UISubViewButtonViewModel(componentList);
            this.DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(object componentObj)
        {
            viewModel.EditModel(componentObj);

        }


        #region Option 
        private void ComponentDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The DataGrid itself is passed as the command parameter, so the view model can read
            // the selection from it.
            viewModel.CSelectionChangedCommand.Execute(sender);
        }

        /// <summary>
        /// Selects just the right-clicked row, so the menu acts on it.
        /// </summary>
        private void DataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dd = sender as DataGrid;
            var tt = ItemsControl.ContainerFromElement(dd, e.OriginalSource as DependencyObject) as DataGridRow;
            if (tt != null)
            {
                dd.UnselectAll();
                tt.IsSelected = true;
                e.Handled = true;
            }
        }

        private void ComponentDataGrid_Drop(object sender, DragEventArgs e)
        {
            // Only JObject payloads are handled, which matches the row items started by the
            // Shift-drag; other drop data is ignored.
            if (e.Data.GetData(typeof(JObject)) is JObject ttt)
            {
                GetComponentDropIndex(sender, e, out int index);
                viewModel.Model.ComponentList.Remove(ttt);
                // The index is read before the removal. For example, with [A, B, C], dropping A on
                // C gives index 2, and removing A then inserting at 2 yields [B, C, A]. A drop
                // outside any row gives index 0, so the item moves to the front.
                viewModel.Model.ComponentList.Insert(index, ttt);
            }
        }

        private void ComponentDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only Left Shift starts a drag, so plain clicks still select rows normally.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                var tt = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (tt != null)
                {
                    // DoDragDrop blocks until the drop finishes, and the payload is the row's
                    // bound item.
                    DragDrop.DoDragDrop(tt, tt.Item, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Finds the row under the drop point and returns its position in the grid. If the point is
        /// not over a row, the position stays 0.
        /// </summary>
        private void GetComponentDropIndex(object sender, DragEventArgs e, out int index)
        {
            index = 0;
            DataGrid dd = sender as DataGrid;
            var tt = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (tt != null)
            {
                index = dd.ItemContainerGenerator.IndexFromContainer(tt);
            }
        }
        #endregion
    }
}
