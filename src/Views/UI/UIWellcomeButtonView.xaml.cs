/*
 * Window for adding or editing a welcome button component over the given list. EditModel passes an
 * existing component to the view model bound as DataContext.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ZalvaTec.ViewModels.UI.Component;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UIWellcomeButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class UIWellcomeButtonView : Window
    {
        UIWellcomButtonViewModel viewModel;

        public UIWellcomeButtonView(ObservableCollection<object> list)
        {
            viewModel = new UIWellcomButtonViewModel(list);
            this.DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(object componentObj)
        {
            viewModel.EditModel(componentObj);
        }
    }
}
