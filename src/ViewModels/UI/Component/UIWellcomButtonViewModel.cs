/*
 * Runs the dialog that adds or edits a send-style button component in a shared component list. The
 * constructor creates a model typed as Send, with a new UUID, a Base64 name, a 300 by 200 text
 * view, a starting IP and port 9090, and font sizes from configuration. EditModel converts the
 * stored object into a typed model through JSON and keeps a clone as OrgModel. OnSaveCommand
 * checks title, name, IP and port in turn, then replaces the entry with a matching UUID or appends
 * the model, saves the project and closes the window.
 */
using Common.Models.UI.Commponent;
using ZalvaTec.Manager;
using Common;
using Newtonsoft.Json;
using System.Windows;
using System.Collections.ObjectModel;

namespace ZalvaTec.ViewModels.UI.Component
{
    /// <summary>
    /// 发送按钮视图模型
    /// </summary>
    public class UIWellcomButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Null for a new component; once EditModel sets it, saving replaces by UUID instead of
        /// appending.
        /// </summary>
        public UIComponentWellcomeButtonModel OrgModel = null;
        UIComponentWellcomeButtonModel model = null;
        public UIComponentWellcomeButtonModel Model { get { return model; } set { SetProperty(ref model, value); } }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="componentList">组件列表</param>
        public UIWellcomButtonViewModel(ObservableCollection<object> componentList)
        {
            ObjectList = componentList;
            UIComponentWellcomeButtonModel m = new UIComponentWellcomeButtonModel();
            // The component type recorded is Send.
            m.Type = UIComponentBaseModel.UIComponentType.Send;
            // The GUID identifies this component when an edit is saved back into the list.
            m.UUID = System.Guid.NewGuid().ToString();
            // 将字符串转化为Base64编码
            m.Name = Helper.ToBase64("保存并发送");
            // The text view starts at 300 wide and 200 high.
            m.TextViewWidth = 300;
            m.TextViewHeight = 200;
            m.IP = "192.168.0.1";
            m.Port = 9090;

            m.WebButtonFontSize = ConfigManager.Instance.Config.DefaultWebButtonFontSize;
            m.WebTitleFontSize = ConfigManager.Instance.Config.DefaultWebTitleFontSize;
            m.AndroidButtonFontSize = ConfigManager.Instance.Config.DefaultAndroidButtonFontSize;
            m.AndroidTitleFontSize = ConfigManager.Instance.Config.DefaultAndroidTitleFontSize;

            m.TitleFontSize = ConfigManager.Instance.Config.DefaultTitleFontSize;
            m.ButtonFontSize = ConfigManager.Instance.Config.DefaultButtonFontSize;
            Model = m;
        }

        /// <summary>
        /// 编辑组件模型对象
        /// </summary>
        /// <param name="componentObj">组件对象</param>
        public void EditModel(object componentObj)
        {
            var json = JsonConvert.SerializeObject(componentObj);
            // The JSON round trip turns the untyped list object into a typed model for binding.
            Model = JsonConvert.DeserializeObject<UIComponentWellcomeButtonModel>(json);
            OrgModel = (UIComponentWellcomeButtonModel)Model.Clone();
        }

        public override void OnSaveCommand(Window window)
        {
            // A title is demanded only when ShowTitle is true.
            if (this.model.ShowTitle)
            {
                if (this.model.Title == null || this.model.Title.Length == 0)
                {
                    MessageBox.Show("请输入【左侧标题】");
                    return;
                }
            }

            if (this.model.Name == null || this.model.Name == "")
            {
                MessageBox.Show("请输入【按钮名称】");
                return;
            }
            if (Helper.IsValidIp(this.model.IP) == false)
            {
                MessageBox.Show("请输入正确的【IP地址】");
                return;
            }
            
            // The port has its own check after the IP check; the first failing check shows its
            // message and stops.
            if (Helper.IsValidPort(this.model.Port) == false)
            {
                MessageBox.Show("请输入正确的【端口】");
                return;
            }
            if (OrgModel != null )
            {
                for (int i = 0; i < this.ObjectList.Count; i++)
                {
                    // Every entry is re-read as UIComponentBaseModel just to compare UUIDs,
                    // whatever its concrete type.
                    string jsonStr = JsonConvert.SerializeObject(this.ObjectList[i]);
                    // 将JSON字符串转换为UIComponentBaseModel对象
                    UIComponentBaseModel m = JsonConvert.DeserializeObject<UIComponentBaseModel>(jsonStr);
                    if (m.UUID == this.Model.UUID)
                    {
                        // Only the first UUID match is replaced. Without a match the list stays as
                        // it was, and the project is still saved.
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
    }
}
