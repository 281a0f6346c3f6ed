using Common;
using Common.Models.UI.Commponent;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace ZalvaTec.ViewModels.UI.Component
{
    class UIUdpButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by EditModel; when non-null, saving replaces the entry by UUID instead of
        /// appending.
        /// </summary>
        Common.Models.UI.Commponent.UIComponentUdpButtonModel OrgModel;
        private Common.Models.UI.Commponent.UIComponentUdpButtonModel model;
        public Common.Models.UI.Commponent.UIComponentUdpButtonModel Model
        {
            get { return model; }
            set
            {
                SetProperty(ref model, value);
            }
        }

        public UIUdpButtonViewModel(ObservableCollection<object> componentList)
        {

            ObjectList = componentList;

            // 设置初始laout
            Common.Models.UI.Commponent.UIComponentUdpButtonModel model = new Common.Models.UI.Commponent.UIComponentUdpButtonModel();

            model.Type = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.UdpButton;
            model.UUID = Guid.NewGuid().ToString();
            model.IP = "192.168.0.1";
            model.Port = 9090;
            // Name holds whatever Helper.ToBase64 returns for this text, not the literal text
            // itself.
            model.Name = Helper.ToBase64("发送");

            Model = model;

        }

        public void EditModel(object componentObj)
        {
            var str = JsonConvert.SerializeObject(componentObj);

            Model = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentUdpButtonModel>(str);

            OrgModel = (Common.Models.UI.Commponent.UIComponentUdpButtonModel)Model.Clone();
        }


        public override void OnSaveCommand(Window window)
        {
            // The title is required only when ShowTitle is set; null and empty text both fail.
            if (model.ShowTitle)
            {
                if (model.Title == null || model.Title.Length == 0)
                {
                    MessageBox.Show("请输入【左侧标题】");
                    return;
                }
            }

            if (model.Name == null || model.Name == "")
            {
                MessageBox.Show("请输入【按钮名称】");
                return;
            }

            // IP and port validity are decided by Helper. If the user changes nothing, the
            // constructor's defaults are what get checked.
            if (Helper.IsValidIp(model.IP) == false)
            {
                MessageBox.Show("请输入正确的【IP地址】");
                return;
            }

            if (Helper.IsValidPort(model.Port) == false)
            {
                MessageBox.Show("请输入正确的【端口】");
                return;
            }

            if (model.Content == null || model.Content.Length == 0)
            {
                MessageBox.Show("请输入正确的【发送数据】");
                return;
            }
                

            if (OrgModel != null)
            {
                // Entries are read back as the base model only for their UUID; the first match is
                // replaced, and with no match the list stays unchanged.
                for (int i = 0; i < ObjectList.Count; i++)
                {
                    var str = JsonConvert.SerializeObject(ObjectList[i]);
                    var model = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentBaseModel>(str);
                    if (model.UUID == Model.UUID)
                    {
                        ObjectList[i] = Model;
                        break;
                    }
                }
            }
            else
            {
                ObjectList.Add(Model);
            }

            // Reached only after every check has passed; the project is saved before the window
            // closes.
            ProjectManager.Instance.Save(true);

            window.Close();
        }
    }

}
