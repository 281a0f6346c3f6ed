/*
 * Manages the project's list of video players on one form that switches between adding and
 * editing. Edit copies the chosen player into Model so changes stay off the list until saved, and
 * relabels and reveals the buttons. Save validates ID and size, adds or updates, saves the project
 * and resets the form to add mode. Delete asks for confirmation and removes the player through
 * VideoManager.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Manager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.ViewModels.Function
{
    class FuncVideoPlayerViewModel : ObservableObject
    {
        public ICommand VSaveCommand { get; }

        public ICommand VCancelCommand { get; }

        public ICommand EditPlayerCommand { get; }

        public ICommand DeletePlayerCommand { get; }

        public ClientVideoPlayerModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        public string ButtonContent
        {
            get => buttonContent;
            set => SetProperty(ref buttonContent, value);
        }

        public Visibility ButtonVisibility
        {
            get => buttonVisibility;
            set => SetProperty(ref buttonVisibility, value);
        }

        private ClientVideoPlayerModel model;

        /// <summary>
        /// Player being edited, or null in add mode.
        /// </summary>
        private ClientVideoPlayerModel OrgModel;

        private string buttonContent;

        /// <summary>
        /// Collapsed in add mode, Visible while a player is being edited.
        /// </summary>
        private Visibility buttonVisibility = Visibility.Collapsed;

        public FuncVideoPlayerViewModel()
        {
            ButtonContent = "新建";

            this.VSaveCommand = new RelayCommand(OnSaveCommand);
            this.VCancelCommand = new RelayCommand(OnCancelCommand);
            this.EditPlayerCommand = new RelayCommand<ClientVideoPlayerModel>(OnEditPlayerCommand);
            this.DeletePlayerCommand = new RelayCommand<ClientVideoPlayerModel>(OnDeletePlayerCommand);

            this.Model = new ClientVideoPlayerModel();
        }

        private void OnDeletePlayerCommand(ClientVideoPlayerModel model)
        {
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                VideoManager.Instance.DeleteVideoPlayer(model);
            }
        }

        private void OnEditPlayerCommand(ClientVideoPlayerModel model)
        {
            if (model == null)
                return;

            this.OrgModel = model;
            this.Model = model.Clone() as ClientVideoPlayerModel;

            ButtonContent = "保存编辑";
            ButtonVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Drops the edit and returns to an empty add form; the original player was never changed.
        /// </summary>
        private void OnCancelCommand()
        {
            OrgModel = null;
            Model = new ClientVideoPlayerModel();

            ButtonContent = "新建";
            ButtonVisibility = Visibility.Collapsed;
        }

        private void OnSaveCommand()
        {
            if (Model.Id <= 0)
            {
                MessageBox.Show("【ID】必须大于0");
                return;
            }

            // A new player may not reuse any existing ID; an edited one may keep its own ID but
            // not take another's. E.g. editing player 3: keeping 3 passes, changing to 5 fails if
            // 5 exists, changing to 6 passes if 6 is free.
            if (VideoManager.Instance.SearchVideoPlayerId(Model.Id) && OrgModel == null)
            {
                MessageBox.Show("【ID】已存在");
                return;
            }

            if (VideoManager.Instance.SearchVideoPlayerId(Model.Id) && OrgModel != null)
            {
                if (OrgModel.Id != Model.Id)
                {
                    MessageBox.Show("【ID】已存在");
                    return;
                }
            }

            // 检查Width和Height >= 100
            if (Model.Width < 100 || Model.Height < 100)
            {
                MessageBox.Show("【宽/高】必须大于100");
                return;
            }

            if (OrgModel == null)
            {
                // In add mode the Model instance itself joins the list, which is why a fresh Model
                // is created afterwards.
                ProjectManager.Instance.Project.VideoPlayerList.Add(Model);
            }
            else
            {
                // In edit mode the original and the edited copy are both passed to VideoManager.
                VideoManager.Instance.UpdateVideoPlayer(OrgModel, Model);
            }

            ProjectManager.Instance.Save(true);

            OrgModel = null;
            Model = new ClientVideoPlayerModel();

            ButtonContent = "新建";
            ButtonVisibility = Visibility.Collapsed;
        }
    }
}
