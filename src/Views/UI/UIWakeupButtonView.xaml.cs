/*
 * Window for adding or editing a wakeup button component built over the given list. EditModel
 * loads an existing component into the view model that serves as DataContext.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIWakeupButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UIWakeupButtonView : Window
    {
        private UIWakeupButtonViewModel viewModel;

        public UIWakeupButtonView(ObservableCollection<object> list)
        {
            viewModel = new UIWakeupButtonViewModel(list);
            this.DataContext = viewModel;
            InitializeComponent();
        }
        public void EditModel(object componentObj)
        {
            viewModel.EditModel(componentObj);
        }


    }
}
