/*
 * Runs the dialog that adds or edits a wake-up button component in a shared component list. The
 * constructor creates a model with a new UUID, a Base64 name, starting IP and MAC values, and font
 * sizes from configuration. EditModel turns the stored object into a typed model through JSON and
 * keeps a clone as OrgModel to mark edit mode. OnSaveCommand checks title, name, IP and MAC in
 * that order, stopping at the first failure, then replaces the entry with the same UUID or appends
 * the model and saves the project.
 */
using Common.Models.UI.Commponent;
using Common;
using System.Windows;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace ZalvaTec.ViewModels.UI.Component
{
    /// <summary>
    /// 唤醒按钮视图模型
    /// </summary>
    public class UIWakeupButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Stays null for a new button; a non-null value routes saving to replacement by UUID.
        /// </summary>
        private UIComponentWakeupButtonModel OrgModel = null;
        UIComponentWakeupButtonModel model;
        public UIComponentWakeupButtonModel Model { get { return model; } set { SetProperty(ref model, value); } }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="componentList">组件列表</param>
        public UIWakeupButtonViewModel(ObservableCollection<object> componentList)
        {
            ObjectList = componentList;
            UIComponentWakeupButtonModel m = new UIComponentWakeupButtonModel();
            m.Type = UIComponentBaseModel.UIComponentType.Wakeup;
            // The GUID is the key later used to find this component in the list when saving an
            // edit.
            m.UUID = System.Guid.NewGuid().ToString();
            m.Name = Helper.ToBase64("唤醒");
            m.IP = "192.168.0.1";
            m.Mac = "00-00-00-00-00-00";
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
            // The round trip through JSON converts whatever object the list holds into a typed
            // wake-up model.
            Model = JsonConvert.DeserializeObject<UIComponentWakeupButtonModel>(json);
            OrgModel = (UIComponentWakeupButtonModel)Model.Clone();
        }

        public override void OnSaveCommand(Window window)
        {
            // A title is required only while ShowTitle is on.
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
            if (Common.Helper.IsValidIp(this.model.IP) == false)
            {
                MessageBox.Show("请输入正确的【IP地址】");
                return;
            }
            // The MAC is validated separately from the IP; either check failing keeps the window
            // open.
            if (Common.Helper.IsValidMac(this.model.Mac) == false)
            {
                MessageBox.Show("请输入正确的【MAC地址】");
                return;
            }

            if (OrgModel != null)
            {
                for (int i = 0; i < this.ObjectList.Count; i++)
                {
                    // Each list item is re-read as UIComponentBaseModel only to compare its UUID.
                    string jsonStr = JsonConvert.SerializeObject(this.ObjectList[i]);
                    // 将JSON字符串转换为UIComponentBaseModel对象
                    UIComponentBaseModel m = JsonConvert.DeserializeObject<UIComponentBaseModel>(jsonStr);
                    if (m.UUID == this.Model.UUID)
                    {
                        // The first entry with the same UUID is replaced in place. If none
                        // matches, nothing is replaced, but the project is still saved.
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
