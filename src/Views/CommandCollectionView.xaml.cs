using Common.Models;
using System.Windows;
using System.Windows.Controls;
using ZalvaTec.Models;
using ZalvaTec.ViewModels;

namespace ZalvaTec.Views
{
    /// <summary>
    /// CommandCollectionView.xaml 的交互
    /// </summary>
    public partial class CommandCollectionView : Window
    {
        private CommandCollectionViewModel viewModel;

        public CommandCollectionView()
        {
            // Created first: its constructor makes the clone group list that the picker binds.
            viewModel = new CommandCollectionViewModel();
            this.DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// A new set starts in this group.
        /// </summary>
        public void SelectedGroup(GroupModel group)
        {
            viewModel.SelectedGroup(group);
            // GroupId does not notify, so the combo box is told.
            GroupCB.GetBindingExpression(ComboBox.SelectedValueProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Edits a copy of an existing set. The save keeps it in its group, so the group is not
        /// offered for change (Move does that).
        /// </summary>
        public void Load(CommandCollectionModel cmd)
        {
            viewModel.EditModel(cmd);
            GroupCB.IsEnabled = false;
        }
    }
}
