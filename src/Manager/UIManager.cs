/*
 * Creates and edits the project's control-panel layout, a tree of main sections, sub-sections and
 * components, and pushes it to connected clients. A component is stored as a plain object, either
 * a typed model as built by NewTitleButton or a JObject. Comparison, cloning and search therefore
 * read components through JSON to reach the UUID. The search methods walk
 * ProjectManager.Instance.Project.UIModel and return results through out parameters. The two
 * update methods serialize the whole UIModel once and send it through ServerManager's sessions
 * under the IZUI key.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Windows;
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.UI;
using Common.Models.UI.Commponent;
using ZalvaTec.Client;
using ZalvaTec.Models.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalvaTec.Manager
{
    public class UIManager
    {
        /// <summary>
        /// Single shared instance, created lazily; InitUI calls NewTitleButton through it.
        /// </summary>
        public static UIManager Instance => _instance.Value;
        private static readonly Lazy<UIManager> _instance = new Lazy<UIManager>(() =>
        {
            return new UIManager();
        });

        /// <summary>
        /// 新的标题按钮数据
        /// </summary>
        /// <param name="title"></param>
        /// <param name="name"></param>
        /// <param name="commandName"></param>
        /// <param name="showTitle"></param>
        /// <param name="newLine"></param>
        /// <returns></returns>
        public UIComponentTitleButtonModel NewTitleButton(string title, string name, string commandName, bool showTitle, bool newLine)
        {
            UIComponentTitleButtonModel component = new UIComponentTitleButtonModel();
            // Each button gets a fresh UUID, which UpdateComponent and SearchComponentModel later
            // match on.
            component.UUID = Guid.NewGuid().ToString();
            component.Type = UIComponentBaseModel.UIComponentType.TitleButton;
            // Title and button text are Base64-encoded with Helper.ToBase64, while the command
            // name stays plain text.
            component.Title = Helper.ToBase64(title);
            component.Name = Helper.ToBase64(name);
            component.Command = commandName;
            component.NewLine = newLine;
            // Size is fixed at 150 by 60. Font sizes come from the configuration defaults, and the
            // position starts at 0, 0.
            component.Width = 150;
            component.Height = 60;
            component.TitleFontSize = ConfigManager.Instance.Config.DefaultTitleFontSize;
            component.ButtonFontSize = ConfigManager.Instance.Config.DefaultButtonFontSize;
            component.WebTitleFontSize = ConfigManager.Instance.Config.DefaultWebTitleFontSize;
            component.WebButtonFontSize = ConfigManager.Instance.Config.DefaultWebButtonFontSize;
            component.ShowAlert = false;
            component.ShowTitle = showTitle;
            component.X = 0;
            component.Y = 0;
            return component;
        }

        /// <summary>
        /// 更新UI组件
        /// </summary>
        public void UpdateComponent(object model, ObservableCollection<object> list)
        {
            // The incoming model and each list item are both round-tripped through JSON into
            // UIComponentBaseModel. UUIDs then compare the same way whether an item is a typed
            // model or a JObject, at the cost of serializing every item until a match.
            UIComponentBaseModel tModel = JsonConvert.DeserializeObject<UIComponentBaseModel>(JsonConvert.SerializeObject(model));
            for (int i = 0; i < list.Count; i++)
            {
                UIComponentBaseModel uiCModel = JsonConvert.DeserializeObject<UIComponentBaseModel>(JsonConvert.SerializeObject(list[i]));
                if (uiCModel.UUID == tModel.UUID)
                {
                    // The first match is replaced in place by the caller's object and keeps its
                    // position; ObservableCollection raises a Replace notification. If nothing
                    // matches, the list is left unchanged.
                    list[i] = model;
                    return;
                }
            }
        }

        /// <summary>
        /// 克隆副章节组件
        /// </summary>
        /// <param name="list"></param>
        /// <param name="model"></param>
        public void CloneSubSectionModel(ObservableCollection<UISubSectionModel> list, UISubSectionModel model)
        {
            // Serializing and then deserializing makes a deep copy that shares no objects with the
            // original. The copy and its components then get new UUIDs, so a UUID search does not
            // return the clone in place of the original.
            UISubSectionModel tModel = JsonConvert.DeserializeObject<UISubSectionModel>(JsonConvert.SerializeObject(model));
            tModel.UUID = Guid.NewGuid().ToString();
            // The clone's components (JObjects after the round-trip) get new UUIDs too.
            foreach (JObject jObject in tModel.ComponentList)
            {
                jObject["UUID"] = Guid.NewGuid().ToString();
            }
            // The clone goes to the end of the list, not next to the original.
            list.Add(tModel);
        }

        /// <summary>
        /// 删除副章节组件
        /// </summary>
        /// <param name="list"></param>
        /// <param name="model"></param>
        public void DeleteSubSectionModel(ObservableCollection<UISubSectionModel> list, UISubSectionModel model)
        {
            // Removes the first element equal to model; if none matches, the list is left
            // unchanged.
            list.Remove(model);
        }

        /// <summary>
        /// 删除UI组件
        /// </summary>
        /// <param name="list"></param>
        /// <param name="componentObj"></param>
        public void DeleteComponentModel(ObservableCollection<object> list, object componentObj)
        {
            // Works like DeleteSubSectionModel, but for components. Passing the componentObj
            // returned by SearchComponentModel works, because that value is the stored element
            // itself.
            list.Remove(componentObj);
        }

        /// <summary>
        /// 克隆UI组件
        /// </summary>
        /// <param name="list"></param>
        /// <param name="componentObj"></param>
        public void CloneComponentModel(ObservableCollection<object> list, object componentObj)
        {
            // A null component is ignored. The type is read from a base-model view of the JSON,
            // which decides how the copy is rebuilt.
            if (componentObj != null)
            {
                string json = JsonConvert.SerializeObject(componentObj);
                var baseComponentModel = JsonConvert.DeserializeObject<UIComponentBaseModel>(json);

                if (baseComponentModel.Type == UIComponentBaseModel.UIComponentType.SubView)
                {
                    // A SubView is rebuilt as UIComponentSubViewButtonModel, so its nested
                    // ComponentList is copied as well. The copy and each direct child get new
                    // UUIDs; deeper levels are not visited.
                    UIComponentSubViewButtonModel model = JsonConvert.DeserializeObject<UIComponentSubViewButtonModel>(json);
                    model.UUID = Guid.NewGuid().ToString();
                    // The children are JObjects after the round-trip; each gets a new UUID.
                    foreach (JObject jObject in model.ComponentList)
                    {
                        jObject["UUID"] = Guid.NewGuid().ToString();
                    }
                    list.Add(model);
                }
                else
                {
                    // Parsing the serialized JSON gives a copy detached from the original; only
                    // its top-level UUID is replaced.
                    var jsonModel = JObject.Parse(json);
                    jsonModel["UUID"] = Guid.NewGuid().ToString();
                    // Non-SubView clones are added as JObject, not as typed models, like the
                    // components loaded from a file.
                    list.Add(jsonModel);
                }
            }
        }

        /// <summary>
        /// 搜索指定副章节
        /// </summary>
        /// <param name="ssuuid"></param>
        /// <param name="mainmodel"></param>
        /// <param name="index"></param>
        /// <param name="submodel"></param>
        public void SearchSubSectionModel(string ssuuid, out UIMainSectionModel mainmodel, out int index, out UISubSectionModel submodel)
        {
            // When nothing matches, the results are null, null and -1. The break leaves only the
            // inner loop, so later main sections are still scanned and a later match would
            // overwrite these values. index is the position within that section's SubSectionList,
            // for example 0 for its first sub-section.
            mainmodel = null;
            submodel = null;
            index = -1;
            foreach (UIMainSectionModel elementMainModel in ProjectManager.Instance.Project.UIModel.MainSectionList)
            {
                for (int i = 0; i < elementMainModel.SubSectionList.Count; i++)
                {
                    UISubSectionModel elementSubModel = elementMainModel.SubSectionList[i];
                    if (elementSubModel.UUID == ssuuid)
                    {
                        mainmodel = elementMainModel;
                        submodel = elementSubModel;
                        index = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 搜索指定的主章节
        /// </summary>
        /// <param name="msuuid"></param>
        /// <param name="mainSectionModel"></param>
        public void SearchMainSectionModel(string msuuid, out UIMainSectionModel mainSectionModel)
        {
            // There is no break, so every main section is checked. If two sections shared a UUID,
            // the last one would be returned; the result is null when none matches.
            mainSectionModel = null;
            foreach (UIMainSectionModel elementMainModel in ProjectManager.Instance.Project.UIModel.MainSectionList)
            {
                if (elementMainModel.UUID == msuuid)
                {
                    mainSectionModel = elementMainModel;
                }
            }
        }

        /// <summary>
        /// 搜索指定UI组件
        /// </summary>
        /// <param name="cuuid"></param>
        /// <param name="subSectionModel"></param>
        /// <param name="index"></param>
        /// <param name="componentObj"></param>
        public void SearchComponentModel(string cuuid, out UISubSectionModel subSectionModel, out int index, out object componentObj)
        {
            // When nothing matches, the results are null, null and -1. As in
            // SearchSubSectionModel, break ends only the component loop.
            subSectionModel = null;
            componentObj = null;
            index = -1;
            foreach (UIMainSectionModel mainModel in ProjectManager.Instance.Project.UIModel.MainSectionList)
            {
                foreach (UISubSectionModel elementSubModel in mainModel.SubSectionList)
                {
                    for (int i = 0; i < elementSubModel.ComponentList.Count; i++)
                    {
                        object objModel = elementSubModel.ComponentList[i];
                        // A stored component is a JObject once loaded from a file, or a typed model
                        // from InitUI; either is read as a JObject with a UUID.
                        JObject jsonModel = objModel as JObject ?? JObject.FromObject(objModel);

                        if (jsonModel["UUID"].ToString() == cuuid)
                        {
                            subSectionModel = elementSubModel;
                            // The stored element itself is returned, not the JObject view. The
                            // caller can pass it to DeleteComponentModel or use index against the
                            // same list entry.
                            componentObj = objModel;
                            index = i;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UI更新通知
        /// </summary>
        public int UpdateUIToAllPad()
        {
            // The UI is serialized once, and the same bytes go to every qualifying session. The
            // count includes only sessions that are connected and not of type SERVER, and it
            // counts attempted sends, because TrySend's result is not checked.
            int i = 0;
            var bytes = Helper.MakeHeader8ByteData("IZUI", ProjectManager.Instance.Project.UIModel);
            foreach (MyAppSession session in ServerManager.Instance.GetAllSessions())
            {
                if (session.Connected && session.Type != Common.Models.Client.ClientModel.ClientType.SERVER)
                {
                    i++;
                    session.TrySend(bytes, 0, bytes.Length);
                }
            }
            return i;
        }

        /// <summary>
        /// 更新UI到Pad
        /// </summary>
        public int UpdateUIToPad()
        {
            // Targets come from the checked entries of the project's client list, each matched to
            // sessions by remote address. The Connected and Type checks of UpdateUIToAllPad are
            // not applied. The count is per matching session: two checked clients, one with two
            // sessions from its IP and one with a single session, return 3.
            int i = 0;
            var bytes = Helper.MakeHeader8ByteData("IZUI", ProjectManager.Instance.Project.UIModel);
            foreach (ClientModel clientModel in ProjectManager.Instance.Project.ClientList)
            {
                if (clientModel.IsChecked)
                {
                    foreach (MyAppSession session in ServerManager.Instance.GetAllSessions())
                    {
                        if (session.RemoteEndPoint.Address.ToString() == clientModel.IP)
                        {
                            i++;
                            session.TrySend(bytes, 0, bytes.Length);
                        }
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// 初始化UI信息
        /// </summary>
        public UIModel InitUI()
        {
            // Builds the default layout: four main sections numbered 1 to 4. Only sections 2 and 3
            // receive a sub-section with buttons, and every button uses the command Test.
            UIModel uiConfig = new UIModel();
            //创建1级目录1
            UIMainSectionModel mainSectionModel = new UIMainSectionModel();
            mainSectionModel.Create(1, "展厅控制", "EXHIBITION-HALL");
            uiConfig.MainSectionList.Add(mainSectionModel);
            //创建1级目录2
            mainSectionModel = new UIMainSectionModel();
            mainSectionModel.Create(2, "展项控制", "EXHIBITION-ITEM");
            uiConfig.MainSectionList.Add(mainSectionModel);
            //创建展项1目录1
            UISubSectionModel videoSubSectionModel = new UISubSectionModel();
            // mainSectionModel now refers to section 2, so this sub-section and its six buttons
            // belong there. showTitle is true on the first button and on the volume-up button, and
            // the volume-up button alone has newLine set.
            videoSubSectionModel.Create("影院视频");
            mainSectionModel.SubSectionList.Add(videoSubSectionModel);
            videoSubSectionModel.ComponentList.Add(Instance.NewTitleButton("控制", "▶ 播放", "Test", true, false));
            videoSubSectionModel.ComponentList.Add(Instance.NewTitleButton("", "❙❙ 暂停", "Test", false, false));
            videoSubSectionModel.ComponentList.Add(Instance.NewTitleButton("", "■ 停止", "Test", false, false));
            videoSubSectionModel.ComponentList.Add(Instance.NewTitleButton("", "➥ 继续播放", "Test", false, false));
            videoSubSectionModel.ComponentList.Add(Instance.NewTitleButton("", "音量+", "Test", true, true));
            videoSubSectionModel.ComponentList.Add(Instance.NewTitleButton("", "音量-", "Test", false, false));

            //创建1级目录3
            mainSectionModel = new UIMainSectionModel();
            mainSectionModel.Create(3, "硬件控制", "HARDWARE");
            uiConfig.MainSectionList.Add(mainSectionModel);
            //创建1级目录3 的 2级目录1
            UISubSectionModel subSectionModel = new UISubSectionModel();
            // The variable now points at the new section 3. Its sub-section holds two on/off
            // pairs, and the first button of the second pair has both showTitle and newLine set.
            subSectionModel.Create("影院设备");
            mainSectionModel.SubSectionList.Add(subSectionModel);
            subSectionModel.ComponentList.Add(Instance.NewTitleButton("投影仪", "开启 ON", "Test", true, false));
            subSectionModel.ComponentList.Add(Instance.NewTitleButton("", "关闭 OFF", "Test", false, false));
            subSectionModel.ComponentList.Add(Instance.NewTitleButton("主机", "开启 ON", "Test", true, true));
            subSectionModel.ComponentList.Add(Instance.NewTitleButton("", "关闭 OFF", "Test", false, false));

            //创建1级目录4
            mainSectionModel = new UIMainSectionModel();
            mainSectionModel.Create(4, "其他控制", "OTHER");
            uiConfig.MainSectionList.Add(mainSectionModel);

            // The titles are Base64-encoded like the component text. Version, spacing, line
            // spacing and skin start at 0, and LeftMenuLineSpace starts at 100.
            uiConfig.TitleCN = Helper.ToBase64("TorraBex 中控");
            uiConfig.TitleEN = Helper.ToBase64("TorraBex Controller");
            uiConfig.Ver = 0;
            uiConfig.Spacing = 0;
            uiConfig.TopSpace = 0;
            uiConfig.LineSpace = 0;
            uiConfig.Skin = 0;
            uiConfig.LeftMenuLineSpace = 100;
            return uiConfig;
        }
    }
}
