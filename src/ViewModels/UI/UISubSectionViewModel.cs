/*
 * Creates or edits one sub-section in a list shared with the caller. The constructor prepares a
 * new, enabled model with a fresh UUID and an empty component list. EditModel swaps in a clone and
 * remembers the original, which switches saving from appending to replacing the entry with the
 * same UUID. Saving validates the model, updates the list, saves the project and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using ZalvaTec.Manager;
using Common.Models.UI;
using System.Collections.ObjectModel;

namespace ZalvaTec.ViewModels.UI
{
    public class UISubSectionViewModel : BaseViewModel
    {
        private UISubSectionModel model;
        public UISubSectionModel Model { get => model; set => SetProperty(ref model, value); }

        /// <summary>
        /// OrgModel is only checked for null, to pick edit mode over add mode; the entry to replace
        /// is found by UUID, not by this reference.
        /// </summary>
        private UISubSectionModel OrgModel;

        private ObservableCollection<UISubSectionModel> subSectionList;


        public UISubSectionViewModel(ObservableCollection<UISubSectionModel> list)
        {
            subSectionList = list;
            Model = new UISubSectionModel { UUID = Guid.NewGuid().ToString(), Enable = true, ComponentList = new ObservableCollection<object>() };
        }

        public void EditModel(UISubSectionModel smodel)
        {
            OrgModel = smodel;

            // The list keeps the original until save, so cancelling leaves it unchanged; save
            // finds the entry by UUID, so this clone must carry the original's UUID.
            Model = (UISubSectionModel)smodel.Clone();
        }

        public override void OnSaveCommand(Window window)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            Validator.TryValidateObject(Model, new ValidationContext(Model), results, true);
            if (results.Count > 0)
            {
                MessageBox.Show(results[0].ErrorMessage);
            }
            else
            {
                if (OrgModel != null)
                {
                    // Only the first entry with a matching UUID is replaced; if none matches,
                    // nothing is added, but the project is still saved and the window closed.
                    for (int i = 0; i < subSectionList.Count; i++)
                    {
                        if (subSectionList[i].UUID == Model.UUID)
                        {
                            subSectionList[i] = Model;
                            break;
                        }
                    }
                }
                else
                {
                    // model is the backing field of Model, so this appends the same object that
                    // was validated above.
                    subSectionList.Add(model);
                }

                ProjectManager.Instance.Save(true);

                window.Close();
            }
        }

        public override void OnCancelCommand(Window window)
        {
            window.Close();
        }
    }
}
