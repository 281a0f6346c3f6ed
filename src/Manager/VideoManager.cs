/*
 * Edits the video data of the project held in ProjectManager.Instance.Project: video groups, the
 * video files inside each group, and video players. Group names are stored as UTF-8 byte arrays,
 * so every name comparison decodes item.Name and compares strings exactly, case included. Lookups
 * scan the lists in order and return the first match or null. Only DeleteVideoPlayer saves the
 * project; the other edits change the in-memory lists alone.
 */
using Common.Models.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace ZalvaTec.Manager
{
    class VideoManager
    {
        /// <summary>
        /// Lazy singleton, created on the first read of Instance.
        /// </summary>
        private static readonly Lazy<VideoManager> _instance = new Lazy<VideoManager>(() => new VideoManager());
        public static VideoManager Instance { get { return _instance.Value; } }


        /// <summary>
        /// Returns false for null or empty input or when the trimmed name equals an existing
        /// group's name. Otherwise it adds a visible group with an empty video list and returns
        /// true.
        /// </summary>
        public bool NewVideoGroup(string gname)
        {
            if (gname == null || gname == "")
                return false;

            gname = gname.Trim();

            long gid = 1;

            if (ProjectManager.Instance.Project.VideoGroupList.Count > 0)
            {
                foreach (var item in ProjectManager.Instance.Project.VideoGroupList)
                {
                    if (gname == System.Text.Encoding.UTF8.GetString(item.Name))
                    {
                        return false;
                    }
                }

                // The new id is one above the current maximum, so ids 1 and 4 give 5; an empty
                // list keeps the starting value of 1.
                gid = ProjectManager.Instance.Project.VideoGroupList.Max(i => i.Id) + 1;
            }

            var newModel = new ClientVideoGroupModel
            {
                Id = gid,
                Name = Encoding.UTF8.GetBytes(gname),
                IsVisibility = System.Windows.Visibility.Visible,
                VideoList = new ObservableCollection<ClientVideoModel>()
            };

            ProjectManager.Instance.Project.VideoGroupList.Add(newModel);

            return true;
        }

        /// <summary>
        /// 克隆一个新名字
        /// </summary>
        /// <param name="gname"></param>
        /// <returns></returns>
        public string NewGroupCloneName(byte[] gname)
        {
            // Appends the copy suffix once and returns that name if no group has it; otherwise it
            // tries numbered forms. With A, A - 副本 and A - 副本(1) taken, the result is A - 副本(2).
            // Only the name is returned; no group is created.
            string name = Encoding.UTF8.GetString(gname);
            // The outer loop appends the suffix again only after the inner loop runs out of
            // numbers, so in practice the first pass decides.
            for (int i = 0; i < 999999999; i++)
            {
                name += " - 副本";
                var model = SearchGroupModelWithName(name);
                if (model == null)
                {
                    return name;
                }

                for (int j = 1; j < 999999999; j++)
                {
                    var newName = name + "(" + j + ")";
                    model = SearchGroupModelWithName(newName);
                    if (model == null)
                    {
                        return newName;
                    }
                }
            }

            return null;
        }

        public long MaxGroupId()
        {
            // Enumerable.Max throws InvalidOperationException when VideoGroupList is empty, so
            // callers need at least one group.
            return ProjectManager.Instance.Project.VideoGroupList.Max(i => i.Id);
        }

        /// <summary>
        /// Returns null on success, and also when no group has gid; otherwise it returns the
        /// message text to show. The group being renamed is skipped in the duplicate check, so
        /// keeping its current name succeeds.
        /// </summary>
        public string UpdateVideoGroup(string gname, long gid)
        {
            if (gname == null || gname == "")
                return "请输入【组名】";

            gname = gname.Trim();

            var gmodel = ProjectManager.Instance.Project.VideoGroupList.Where(i => i.Id == gid).FirstOrDefault();
            if (gmodel != null)
            {
                foreach (var item in ProjectManager.Instance.Project.VideoGroupList)
                {
                    if (gname == System.Text.Encoding.UTF8.GetString(item.Name) && item != gmodel)
                    {
                        return "【组名】已存在";
                    }
                }
                gmodel.Name = Encoding.UTF8.GetBytes(gname);
            }

            return null;
        }

        /// <summary>
        /// Videos of list[1] onward are appended to list[0]'s VideoList, then those groups are
        /// removed from the project. With A, B and C, A ends with all the videos and B and C
        /// disappear. Fewer than two groups returns false with no change.
        /// </summary>
        public bool CombineGroup(ObservableCollection<ClientVideoGroupModel> list)
        {
            if (list.Count <= 1)
            {
                return false;
            }

            var first = list[0];
            for (int i = 1; i < list.Count; i++)
            {
                var item = list[i];
                foreach (var model in item.VideoList)
                {
                    first.VideoList.Add(model);
                }

                ProjectManager.Instance.Project.VideoGroupList.Remove(item);
            }

            return true;
        }

        /// <summary>
        /// 删除视频参数组
        /// </summary>
        /// <param name="gmodel"></param>
        public void DeleteGroup(ClientVideoGroupModel gmodel)
        {
            ProjectManager.Instance.Project.VideoGroupList.Remove(gmodel);
        }

        public void NewVideoFile(ObservableCollection<ClientVideoModel> list, string filename)
        {
            // Each new video gets a fresh Guid string as UUID, which SearchVideoModelUUID later
            // matches, and an empty timeline command list.
            list.Add(new ClientVideoModel
            {
                FileName = Encoding.UTF8.GetBytes(filename),
                UUID = Guid.NewGuid().ToString(),
                VideoTimelineCommandList = new ObservableCollection<ClientVideoTimelineCommandModel>(),
            });
        }

        public void DeleteVideoFile(ObservableCollection<ClientVideoModel> list, ClientVideoModel model)
        {
            list.Remove(model);
        }

       
        /// <summary>
        /// 搜查视频播放器id
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public bool SearchVideoPlayerId(long pid)
        {
            foreach (var item in ProjectManager.Instance.Project.VideoPlayerList)
            {
                if (item.Id == pid)
                {
                    return true;
                }
            }
            return false;
        }


        public ClientVideoPlayerModel SearchVideoPlayerModelWithId(long pid)
        {

            foreach (var item in ProjectManager.Instance.Project.VideoPlayerList)
            {
                if (item.Id == pid)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces the first player whose Id equals oldModel.Id with newModel at the same
        /// position; no match leaves the list unchanged. It does not save.
        /// </summary>
        public void UpdateVideoPlayer(ClientVideoPlayerModel oldModel, ClientVideoPlayerModel newModel)
        {
            for (int i = 0; i < ProjectManager.Instance.Project.VideoPlayerList.Count; i++)
            {
                if (ProjectManager.Instance.Project.VideoPlayerList[i].Id == oldModel.Id)
                {
                    ProjectManager.Instance.Project.VideoPlayerList[i] = newModel;
                    break;
                }
            }
        }

        public void DeleteVideoPlayer(ClientVideoPlayerModel model)
        {
            // Saves only when the model was found and removed.
            if (ProjectManager.Instance.Project.VideoPlayerList.Remove(model))
            {
                ProjectManager.Instance.Save(true);
            }
        }

        public ClientVideoGroupModel SearchGroupModelWithGid(long gid)
        {
            foreach (var item in ProjectManager.Instance.Project.VideoGroupList)
            {
                if (item.Id == gid)
                {
                    return item;
                }
            }
            return null;
        }

        public ClientVideoGroupModel SearchGroupModelWithName(string name)
        {
            foreach (var item in ProjectManager.Instance.Project.VideoGroupList)
            {
                if (Encoding.UTF8.GetString(item.Name) == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Both outputs are null when no video matches. break leaves only the inner loop, so the
        /// remaining groups are still scanned and a later video with the same UUID would replace
        /// the result.
        /// </summary>
        public void SearchVideoModelUUID(string uuid, out ClientVideoGroupModel gm, out ClientVideoModel vm)
        {
            gm = null;
            vm = null;

            foreach (var g in ProjectManager.Instance.Project.VideoGroupList)
            {
                foreach (var v in g.VideoList)
                {
                    if (v.UUID == uuid)
                    {
                        gm = g;
                        vm = v;
                        break;
                    }
                }
            }
        }
    }
}
