/*
 * Backs the dialog that creates or edits a command button inside a component list. The constructor
 * enables every command in every project group and builds a fresh model with a new UUID and the
 * configured default font sizes. EditModel instead loads a JSON copy of an existing component and
 * sets OrgModel, which makes saving replace the entry by UUID instead of appending. SelectCommand
 * copies a picked command's name into the model. OnSaveCommand validates the model, writes it into
 * the shared list, saves the project and closes the window.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Models;
using Common.Models.UI.Commponent;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace ZalvaTec.ViewModels.UI.Component
{
    public class UIButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Non-null only after EditModel has run; OnSaveCommand uses it to tell editing from
        /// creating.
        /// </summary>
        public Common.Models.UI.Commponent.UIComponentTitleButtonModel OrgModel;
        private Common.Models.UI.Commponent.UIComponentTitleButtonModel model;
        public ICommand SelectCommand { get; }

        public Common.Models.UI.Commponent.UIComponentTitleButtonModel Model
        {
            get { return model; }
            set
            {
                SetProperty(ref model, value);
            }
        }

        public UIButtonViewModel(ObservableCollection<object> componentList)
        {
            ProjectManager.Instance.MakeCloneGroupList();

            ObjectList = componentList;

            SelectCommand = new RelayCommand<object>(OnSelectCommand);

            // Sets IsEnabled to true on every command of every group, whatever each one held
            // before.
            foreach (GroupModel group in ProjectManager.Instance.Project.GroupList)
            {
                foreach (CommandCollectionModel command in group.CommandList)
                {
                    command.IsEnabled = true;
                }
            }


            // 设置初始laout
            Common.Models.UI.Commponent.UIComponentTitleButtonModel model = new Common.Models.UI.Commponent.UIComponentTitleButtonModel();
            model.Type = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.Button;
            // A fresh GUID string identifies the new component; when editing, OnSaveCommand finds
            // the list entry to replace by this UUID.
            model.UUID = Guid.NewGuid().ToString();

            model.WebButtonFontSize = ConfigManager.Instance.Config.DefaultWebButtonFontSize;
            model.WebTitleFontSize = ConfigManager.Instance.Config.DefaultWebTitleFontSize;
            model.AndroidButtonFontSize = ConfigManager.Instance.Config.DefaultAndroidButtonFontSize;
            model.AndroidTitleFontSize = ConfigManager.Instance.Config.DefaultAndroidTitleFontSize;
            model.TitleFontSize = ConfigManager.Instance.Config.DefaultTitleFontSize;
            model.ButtonFontSize = ConfigManager.Instance.Config.DefaultButtonFontSize;

            Model = model;
        }

        public void EditModel(object componentObj)
        {
            // The JSON round trip yields a new object, so changes made in the dialog don't touch
            // the list entry until OnSaveCommand swaps this model in.
            var str = JsonConvert.SerializeObject(componentObj);

            Model = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentTitleButtonModel>(str);

            OrgModel = (Common.Models.UI.Commponent.UIComponentTitleButtonModel)Model.Clone();
        }


        private void OnSelectCommand(object obj)
        {
            // The parameter must be a CommandCollectionModel; any other type throws
            // InvalidCastException.
            CommandCollectionModel commandCollection = (CommandCollectionModel)obj;

            Model.Command = commandCollection.CommandName;
        }

        /// <summary>
        /// 保存命令
        /// </summary>
        /// <param name="window"></param>
        public override void OnSaveCommand(Window window)
        {
            // Command names shorter than four characters are refused: a three-character name shows
            // the prompt, and nothing is saved.
            if (this.model.Command == null || this.model.Command.Length < 4)
            {
                MessageBox.Show("请双击列表选择【指令名】");
                return;
            }

            if (this.model.ShowTitle)
            {
                // Only null is rejected here and for Name below; an empty string passes.
                if (this.model.Title == null)
                {
                    MessageBox.Show("请输入【左侧标题】");
                    return;
                }
            }

            if (this.model.Name == null)
            {
                MessageBox.Show("请输入【按钮名称】");
                return;
            }

            if (OrgModel != null)
            {
                // Each entry is serialized and read back as the base model only to read its UUID,
                // so any component type can be compared. The first match is replaced; if none
                // matches, the list is left unchanged.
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
                // With no OrgModel this is the constructor's new model, so it is appended.
                ObjectList.Add(Model);
            }

            // The project is saved before the window closes; any early return above leaves the
            // window open with nothing saved.
            ProjectManager.Instance.Save(true);

            window.Close();
        }
    }

}
