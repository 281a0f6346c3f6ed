/*
 * Runs the dialog that adds or edits a volume button component in a shared component list. The
 * constructor builds a new model with a fresh UUID, a Base64 title and font sizes from
 * configuration, then calls MakeChecked with its default IP. EditModel rebuilds the model from a
 * JSON round trip of the stored component and keeps a clone as OrgModel, which signals edit mode.
 * Saving requires a valid host IP and a title, then replaces the list entry with the same UUID or
 * appends a new one before saving the project.
 */
using Common;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows;
using Common.Models.UI.Commponent;
using Common.Models.Client;


namespace ZalvaTec.ViewModels.UI.Component
{
    /// <summary>
    /// 中控机音量按钮视图模型
    /// </summary>
    class UIVolumeButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Null for a new component; set by EditModel and checked only for null on save.
        /// </summary>
        private UIComponentVolumeButtonModel OrgModel = null;

        private UIComponentVolumeButtonModel model;
        public UIComponentVolumeButtonModel Model { get { return model; } set { SetProperty(ref model, value); } }
   
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="list"></param>
        public UIVolumeButtonViewModel(ObservableCollection<object> list)
        {
            ObjectList = list;
            UIComponentVolumeButtonModel m = new UIComponentVolumeButtonModel();
            m.Type = UIComponentBaseModel.UIComponentType.Volume;
            // A new GUID gives the component the identity that OnSaveCommand uses to find it again
            // on edit.
            m.UUID = System.Guid.NewGuid().ToString();
            m.ShowTitle = true;
            m.Name = "None";
            m.Title = Helper.ToBase64("音量标题");
            m.WebButtonFontSize = ConfigManager.Instance.Config.DefaultWebButtonFontSize;
            m.WebTitleFontSize = ConfigManager.Instance.Config.DefaultWebTitleFontSize;
            m.AndroidButtonFontSize = ConfigManager.Instance.Config.DefaultAndroidButtonFontSize;
            m.AndroidTitleFontSize = ConfigManager.Instance.Config.DefaultAndroidTitleFontSize;

            m.TitleFontSize = ConfigManager.Instance.Config.DefaultTitleFontSize;
            m.ButtonFontSize = ConfigManager.Instance.Config.DefaultButtonFontSize;
            Model = m;
            MakeChecked();
        }

        /// <summary>
        /// 编辑已存在组件对象
        /// </summary>
        /// <param name="componentObj"></param>
        public void EditModel(object componentObj)
        {
            var json = JsonConvert.SerializeObject(componentObj);
            // Serialising and deserialising turns the untyped list object into a typed volume
            // model.
            Model = JsonConvert.DeserializeObject<UIComponentVolumeButtonModel>(json);
            OrgModel = (UIComponentVolumeButtonModel)Model.Clone();
            // Selects the client matching the stored IP so the list shows the current host.
            MakeChecked(model.IP);
        }

        /// <summary>
        /// 列表中选中条目命令
        /// </summary>
        public override void OnCheckCommand(ClientModel model)
        {
            if (model.IsChecked == true) { return; }
            MakeChecked(model.IP);
        }

        /// <summary>
        /// 保存按钮点击命令
        /// </summary>
        /// <param name="window"></param>
        public override void OnSaveCommand(Window window)
        {
            // The host IP comes only from a checked client, which is why the message asks for a
            // double-click in the list.
            if (Helper.IsValidIp(this.model.IP) == false)
            {
                MessageBox.Show("请双击列表选择【主机】");
                return;
            }

            if (this.model.Title == null || this.model.Title.Length == 0)
            {
                MessageBox.Show("请输入【左侧标题】");
                return;
            }

            if (OrgModel != null)
            {
                for (int i = 0; i < this.ObjectList.Count; i++)
                {
                    // Each entry is read back as UIComponentBaseModel just to get its UUID,
                    // whatever its concrete type.
                    string jsonStr = JsonConvert.SerializeObject(this.ObjectList[i]);
                    // 将JSON字符串转换为UIComponentBaseModel对象
                    UIComponentBaseModel m = JsonConvert.DeserializeObject<UIComponentBaseModel>(jsonStr);
                    if (m.UUID == this.Model.UUID)
                    {
                        // Only the first entry with a matching UUID is replaced. With no match the
                        // list is unchanged, yet the project is still saved and the window closed.
                        this.ObjectList[i] = this.Model;

                        break;
                    }
                }
            }
            else
            {
                this.ObjectList.Add(this.Model);
            }
            ProjectManager.Instance.Save(true);
            window.Close();
        }

        /// <summary>
        /// 使选中项有效并显示在列表中
        /// </summary>
        public void MakeChecked(string ip="0.0.0.0")
        {
            foreach (ClientModel m in ProjectManager.Instance.Project.ClientList)
            {
                if (m.IP == ip)
                {
                    m.IsChecked = true;
                    Model.IP = ip;
                    continue;
                }
                m.IsChecked = false;
            }
        }

    }
}
