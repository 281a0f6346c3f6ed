/*
 * Holds the state for a switch-button dialog. This is a fresh model tagged SwitchButton, with a
 * new UUID and the given full name, plus Lus, a list of sixteen numbered entries. EditModel
 * replaces the model with a JSON copy of an existing component and keeps a clone of it in
 * OrgModel.
 */
using Common.Models.UI.Commponent;
using ZalvaTec.Manager;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace ZalvaTec.ViewModels.UI.Component
{
    /// <summary>
    /// Entry of the Lus list; only Name is set here.
    /// </summary>
    public class ComboxModel
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }

    public class UISwitchButtonViewModel : BaseViewModel
    {
        public Common.Models.UI.Commponent.UIComponentSwitchButtonModel OrgModel;
        private Common.Models.UI.Commponent.UIComponentSwitchButtonModel model;
        public Common.Models.UI.Commponent.UIComponentSwitchButtonModel Model
        {
            get { return model; }
            set
            {
                SetProperty(ref model, value);
            }
        }

        public ObservableCollection<ComboxModel> Lus { get; set; } = new ObservableCollection<ComboxModel>();

        public UISwitchButtonViewModel(ObservableCollection<object> componentList, string fullName)
        {
            // Names run from "1" to "16": i goes from 0 to 15, and each entry gets i + 1.
            for (int i = 0; i < 16; i++)
            {
                ComboxModel com = new ComboxModel()
                {
                    Name = (i + 1).ToString()
                };
                Lus.Add(com);
            }
            // No font-size defaults are applied to this model, unlike the other component dialogs.
            Model = new Common.Models.UI.Commponent.UIComponentSwitchButtonModel()
            {
                Type = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.SwitchButton,
                UUID = Guid.NewGuid().ToString(),
                FullName = fullName
            };
        }

        public void EditModel(object componentObj)
        {
            var str = JsonConvert.SerializeObject(componentObj);

            // Deserializing yields a new object, so the passed component is not changed by edits
            // to Model.
            Model = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentSwitchButtonModel>(str);

            OrgModel = (Common.Models.UI.Commponent.UIComponentSwitchButtonModel)Model.Clone();
        }

        public override void OnSaveCommand(Window window)
        {

        }
    }

}
