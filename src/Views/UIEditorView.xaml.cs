/*
 * Page for editing the project UI. It forwards selection changes of the main, sub-section and
 * component grids to the view model. Shift-drag reorders sub-sections and components in place, and
 * the project is saved through ProjectManager after each reorder, after a text box edit that
 * changed the text, and after checkbox or skin combo box changes. The text-box save relies on
 * GotFocus storing the starting text before LostFocus compares against it.
 */
using ZalvaTec.ViewModels;
using Common.Models.UI;
using Newtonsoft.Json.Linq;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.Views
{
    public partial class UIEditorView : Page
    {
        UIEditorViewModel viewModel;

        public UIEditorView()
        {
            viewModel = new UIEditorViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
            // Clearing the sub-section selection after the grids are built means the page opens
            // with no sub-section chosen.
            SubDataGrid.SelectedIndex = -1;
            SubDataGrid.UnselectAll();
        }

        #region Option

        private void MainDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each grid passes itself as the command parameter, so the view model reads the
            // selection from the grid that raised the event.
            viewModel.MSelectionChangedCommand.Execute(sender);
        }

        private void SubDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.SSelectionChangedCommand.Execute(sender);
        }

        private void ComponentDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.CSelectionChangedCommand.Execute(sender);
        }

        /// <summary>
        /// Returns the target row's index and its sub-section model. When the drop point is not
        /// over a row, the model stays null and the index stays 0.
        /// </summary>
        private void GetSubDropIndex(object sender, DragEventArgs e, out UISubSectionModel smodel, out int index)
        {
            smodel = null;
            index = 0;
            DataGrid dd = sender as DataGrid;
            var tt = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (tt != null)
            {
                index = dd.ItemContainerGenerator.IndexFromContainer(tt);
                smodel = (UISubSectionModel)tt.Item;
            }
        }

        private void SubDataGrid_Drop(object sender, DragEventArgs e)
        {
            // Only UISubSectionModel payloads are handled, as started by the Shift-drag on the
            // sub-section grid.
            if (e.Data.GetData(typeof(UISubSectionModel)) is UISubSectionModel mm)
            {
                UISubSectionModel model;
                GetSubDropIndex(sender, e, out model, out int index);
                // Unlike component drops, a drop outside any row does nothing here, so the list
                // and the saved project stay unchanged.
                if (model != null)
                {
                    viewModel.SubList.Remove(mm);
                    // The index is taken before removal: with [A, B, C], dropping A onto C removes
                    // A and inserts at 2, giving [B, C, A].
                    viewModel.SubList.Insert(index, mm);
                    // Saving right after the reorder persists the new sub-section order.
                    Manager.ProjectManager.Instance.Save(true);
                }
            }
        }

        private void SubDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                var tt = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (tt != null)
                {
                    DragDrop.DoDragDrop(tt, tt.Item, DragDropEffects.Move);
                }
            }

        }

        private void ComponentDataGrid_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(JObject)) is JObject ttt)
            {
                // A drop outside any row yields index 0, so the dragged component moves to the
                // front of the list.
                GetComponentDropIndex(sender, e, out int index);
                viewModel.ComponentList.Remove(ttt);
                viewModel.ComponentList.Insert(index, ttt);
                // Saves after every component drop, even when the item lands back at its old
                // position.
                Manager.ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// Holding Left Shift turns a press on a component row into a move-drag of that row's item;
        /// without Shift the press selects as usual.
        /// </summary>
        private void ComponentDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                var tt = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
                if (tt != null)
                {
                    DragDrop.DoDragDrop(tt, tt.Item, DragDropEffects.Move);
                }
            }
        }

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

        /// <summary>
        /// Holds the text a box had when it gained focus. LostFocus compares against it, so it must
        /// be set by GotFocus first.
        /// </summary>
        string textInput;
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tt = (TextBox)sender;
            // A save happens only when the text changed during focus. Leaving "Main" as "Main"
            // does nothing, while editing it to "Main2" saves the project.
            if (tt.Text != textInput)
            {
                Manager.ProjectManager.Instance.Save(true);
                Console.WriteLine("Save UI");
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tt = (TextBox)sender;
            // All text boxes wired to these handlers share this one field, which works because
            // only one box has focus at a time.
            textInput = tt.Text;
        }

        private void CheckBox_Save(object sender, RoutedEventArgs e)
        {
            // Saves on every checkbox event it is attached to, without checking whether the value
            // changed.
            Manager.ProjectManager.Instance.Save(true);
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selection change on a box using this handler saves the whole project.
            Manager.ProjectManager.Instance.Save(true);
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The save handler is attached only here, so selection changes raised before the combo
            // box loads, such as those from initial binding, do not trigger a save.
            SkinCB.SelectionChanged += ComboBox_SelectionChanged;
        }

        /// <summary>
        /// Selects only the row under the right-click and marks the event handled, so any context
        /// menu acts on that single row. A click outside a row keeps the current selection.
        /// </summary>
        private void DataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dd = sender as DataGrid;
            var tt = ItemsControl.ContainerFromElement(sender as DataGrid, e.OriginalSource as DependencyObject) as DataGridRow;
            if (tt != null)
            {
                dd.UnselectAll();
                tt.IsSelected = true;
                e.Handled = true;
            }
        }
        #endregion
    }
}
