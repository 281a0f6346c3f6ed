using Common.Models.Client;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System.Windows;

namespace ZalvaTec.ViewModels.Function
{
    /// <summary>
    /// Timeline cue dialog for one video file: a new cue is added to the video's
    /// VideoTimelineCommandList, an edited one replaces the original in place.
    /// </summary>
    public class FuncVideoFileTimeLineViewModel : BaseViewModel
    {
        public ClientVideoTimelineCommandModel Model
        {
            get => model;
            set => SetProperty(ref model, value);
        }

        private ClientVideoTimelineCommandModel model;

        private ClientVideoTimelineCommandModel OrgModel;

        private readonly ClientVideoModel Video;

        public FuncVideoFileTimeLineViewModel(ClientVideoModel video)
        {
            Video = video;
            Model = new ClientVideoTimelineCommandModel();
        }

        public void EditModel(ClientVideoTimelineCommandModel amodel)
        {
            OrgModel = amodel;
            // Works on a copy, so cancel leaves the stored cue unchanged.
            Model = JsonConvert.DeserializeObject<ClientVideoTimelineCommandModel>(JsonConvert.SerializeObject(amodel));
        }

        public override void OnSaveCommand(Window window)
        {
            int index = OrgModel == null ? -1 : Video.VideoTimelineCommandList.IndexOf(OrgModel);
            if (index >= 0)
            {
                // 编辑模式
                Video.VideoTimelineCommandList[index] = Model;
            }
            else
            {
                // 添加模式
                Video.VideoTimelineCommandList.Add(Model);
            }

            ProjectManager.Instance.Save(true);

            window.Close();
        }
    }
}
