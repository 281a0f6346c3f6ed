/*
 * Backs the dialog that creates or edits a power button tied to one client host of the project.
 * The constructor builds a new model with a fresh UUID, the name "None", a shown title and the
 * configured font sizes, then calls MakeChecked with its default address. EditModel loads a JSON
 * copy of an existing component and checks the client whose IP matches the stored one, and
 * OnCheckCommand moves the check to a clicked client. MakeChecked keeps the clients' check marks
 * in step with the model's IP and MacAddress. OnSaveCommand writes the model back into the shared
 * list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Common;
using Common.Models.Client;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace ZalvaTec.ViewModels.UI.Component
{
    class UIPowerButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by EditModel; when non-null, saving replaces the entry with the same UUID
        /// instead of appending.
        /// </summary>
        Common.Models.UI.Commponent.UIComponentPowerButtonModel OrgModel;
        private Common.Models.UI.Commponent.UIComponentPowerButtonModel model;
        public Common.Models.UI.Commponent.UIComponentPowerButtonModel Model
        {
            get { return model; }
            set
            {
                SetProperty(ref model, value);
            }
        }

        public UIPowerButtonViewModel(ObservableCollection<object> componentList)
        {
            ObjectList = componentList;

            // 设置初始laout
            Common.Models.UI.Commponent.UIComponentPowerButtonModel model = new Common.Models.UI.Commponent.UIComponentPowerButtonModel();

            model.Type = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.PowerButton;
            model.UUID = Guid.NewGuid().ToString();
            model.Name = "None";
            model.ShowTitle = true;
            model.WebButtonFontSize = ConfigManager.Instance.Config.DefaultWebButtonFontSize;
            model.WebTitleFontSize = ConfigManager.Instance.Config.DefaultWebTitleFontSize;
            model.AndroidButtonFontSize = ConfigManager.Instance.Config.DefaultAndroidButtonFontSize;
            model.AndroidTitleFontSize = ConfigManager.Instance.Config.DefaultAndroidTitleFontSize;
            model.TitleFontSize = ConfigManager.Instance.Config.DefaultTitleFontSize;
            model.ButtonFontSize = ConfigManager.Instance.Config.DefaultButtonFontSize;

            Model = model;
            MakeChecked();
        }

        public void EditModel(object componentObj)
        {
            var str = JsonConvert.SerializeObject(componentObj);

            Model = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentPowerButtonModel>(str);

            OrgModel = (Common.Models.UI.Commponent.UIComponentPowerButtonModel)Model.Clone();

            // Reads the field, which the Model setter has just assigned, so the client matching
            // the loaded IP gets checked.
            MakeChecked(model.IP);
        }

        public override void OnCheckCommand(ClientModel model)
        {
            // A client that is already checked is ignored. Otherwise it becomes the only checked
            // client, and its address is copied into the model.
            if (model.IsChecked == true) return;

            MakeChecked(model.IP);
        }


        /// <summary>
        /// 保存命令
        /// </summary>
        /// <param name="window"></param>
        public override void OnSaveCommand(Window window)
        {
            // MacAddress comes from MakeChecked or from the loaded JSON, so this check fails until
            // a client has been chosen or the loaded model already carried a valid address.
            if (Helper.IsValidMac(Model.MacAddress) == false)
            {
                MessageBox.Show("请双击列表选择【主机】");
                return;
            }

            // The title is required whether or not ShowTitle is set, and empty text is refused as
            // well as null.
            if (model.Title == null || model.Title.Length == 0)
            {
                MessageBox.Show("请输入【左侧标题】");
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

            ProjectManager.Instance.Save(true);

            window.Close();
        }

        public void MakeChecked(string ip = "0.0.0.0")
        {
            // Every client is visited: a match is checked and its IP and MacAddress are copied
            // into Model, and all others are unchecked. If two clients share the IP, the later
            // one's MacAddress wins.
            foreach (ClientModel clientModel in ProjectManager.Instance.Project.ClientList)
            {
                if (clientModel.IP == ip)
                {
                    clientModel.IsChecked = true;
                    Model.IP = ip;
                    Model.MacAddress = clientModel.MacAddress;
                }
                else
                {
                    clientModel.IsChecked = false;
                }
            }
        }

    }

}
