/*
 * Window for adding or editing a button component against the shared component list. EditModel
 * hands an existing component to the view model. Double-clicking a command in the list runs the
 * view model's SelectCommand with that entry.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UIButtonView : Window
    {

        public UIButtonViewModel viewModel;

        public UIButtonView(ObservableCollection<object> componentList)
        {
            viewModel = new UIButtonViewModel(componentList);
            this.DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(object componentObj)
        {
            viewModel.EditModel(componentObj);
        }

        private void CommandList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ((ListBox)sender).SelectedItem;
            // Double-clicking where nothing is selected leaves SelectedItem null, so no command
            // runs.
            if (item != null) viewModel.SelectCommand.Execute(item);
        }


    }
}
