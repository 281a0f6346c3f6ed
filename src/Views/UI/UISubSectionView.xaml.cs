/*
 * Window for adding or editing a sub-section of the UI. It is created over the sub-section
 * collection, and calling EditModel switches it to editing an existing entry.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Common.Models.UI;
using ZalvaTec.ViewModels.UI;

namespace ZalvaTec.Views.UI
{
    /// <summary>
    /// UISubSectionView.xaml 的交互逻辑
    /// </summary>
    public partial class UISubSectionView : Window
    {
        UISubSectionViewModel viewModel;

        public UISubSectionView(ObservableCollection<UISubSectionModel> list)
        {
            viewModel = new UISubSectionViewModel(list);
            this.DataContext = viewModel;
            InitializeComponent();
        }

        public void EditModel(UISubSectionModel model)
        {
            viewModel.EditModel(model);
            // The title changes only on this path, so a window opened for adding keeps its XAML
            // title.
            this.Title = "编辑子板块";
        }
    }
}
