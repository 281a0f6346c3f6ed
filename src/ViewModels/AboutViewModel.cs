/*
 * Backs the about window by showing the machine number and offering a deactivate action only while
 * the shared activation manager reports an Actived, Basic or Pro state. The deactivate command
 * asks for Yes/No confirmation, calls the manager, then hides itself again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using System.Windows;
using System.Windows.Input;

namespace ZalvaTec.ViewModels
{
    public class AboutViewModel : ObservableObject
    {
        /// <summary>
        /// Starts collapsed, so the deactivate control stays hidden unless the constructor finds
        /// one of the three qualifying states.
        /// </summary>
        private Visibility inActiveVisibility = Visibility.Collapsed;

        public ICommand CloseCommand { get; }
        public ICommand InActiveCommand { get; }

        private string code;
        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }

        /// <summary>
        /// 反激活的可视性
        /// </summary>
        public Visibility InActiveVisibility
        {
            get { return inActiveVisibility; }
            set { SetProperty(ref inActiveVisibility, value); }
        }



        public AboutViewModel()
        {
            // The close command receives the window as its parameter from the view, so the view
            // model keeps no reference to it.
            CloseCommand = new RelayCommand<Window>(OnCloseCommand);

            InActiveCommand = new RelayCommand(OnInActiveCommand);

            // Read once at construction and not refreshed afterwards.
            Code = Common.Helper.MachineNumber;

            // 已激活|试用版，显示反激活
            if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Actived || ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic || ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Pro)
            {
                // Any state other than the three checked leaves the control collapsed.
                InActiveVisibility = Visibility.Visible;
            }
        }

        private void OnInActiveCommand()
        {
            var result = MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result == MessageBoxResult.Yes)
            {
                // Deactivation and hiding happen only on Yes; choosing No leaves both the state
                // and the visibility unchanged.
                ActiveManager.Instance.Deactived();
                InActiveVisibility = Visibility.Collapsed;
            }
        }

        private void OnCloseCommand(Window window)
        {
            window.Close();
        }
    }
}
