/*
 * Backs the dialog for a sub-view button, which carries its own nested ComponentList of child
 * components. The constructor builds a fresh model with a new UUID and an empty child list, wires
 * the commands, and creates two context menus that rebuild their items each time they open.
 * Picking an entry in the add menu opens the matching component dialog on the child list. The row
 * menu edits, clones or deletes whichever row OnCSelectionChangedCommand last recorded from the
 * DataGrid. OnSaveCommand checks the name and view title, then puts the whole model, children
 * included, into the outer list and saves the project.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using ZalvaTec.Views.UI;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.ViewModels.UI.Component
{
    /// <summary>
    /// 子视图button控件
    /// </summary>
    public class UISubViewButtonViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only by EditModel; when non-null, saving replaces the entry by UUID instead of
        /// appending.
        /// </summary>
        Common.Models.UI.Commponent.UIComponentSubViewButtonModel OrgModel;
        private Common.Models.UI.Commponent.UIComponentSubViewButtonModel model;


        /// <summary>
        /// Takes a UIComponentType as its parameter; the add-menu items supply it.
        /// </summary>
        public ICommand NewComponentCommand { get; }
        /// <summary>
        /// Edit, clone and delete take no parameter; each acts on componentObj, the row last
        /// selected in the grid.
        /// </summary>
        public ICommand EditComponentCommand { get; }
        public ICommand CloneComponentCommand { get; }
        public ICommand DeleteComponentCommand { get; }
        /// <summary>
        /// Expects the DataGrid itself as the command parameter.
        /// </summary>
        public ICommand CSelectionChangedCommand { get; }



        public Common.Models.UI.Commponent.UIComponentSubViewButtonModel Model
        {
            get { return model; }
            set
            {
                SetProperty(ref model, value);
            }
        }

        /// <summary>
        /// Holds the add-component menu; its items are filled in ComponentMenu_Opened, not here.
        /// </summary>
        private ContextMenu componentMenu;
        /// <summary>
        /// 子列表菜单
        /// </summary>
        public ContextMenu ComponentMenu
        {
            get { return componentMenu; }
            set { SetProperty(ref componentMenu, value); }
        }

        /// <summary>
        /// Holds the per-row menu; its edit, clone and delete entries are filled in
        /// ComponentRowMenu_Opened.
        /// </summary>
        private ContextMenu componentRowMenu;
        /// <summary>
        /// 列表右键菜单
        /// </summary>
        public ContextMenu ComponentRowMenu
        {
            get { return componentRowMenu; }
            set { SetProperty(ref componentRowMenu, value); }
        }

        /// <summary>
        /// Last DataGrid selection, kept as object because a row may be any component type; null
        /// when nothing is selected.
        /// </summary>
        object componentObj;

        public UISubViewButtonViewModel(ObservableCollection<object> componentList)
        {
            ObjectList = componentList;
            NewComponentCommand = new RelayCommand<object>(OnNewComponentCommand);
            EditComponentCommand = new RelayCommand(OnEditComponentCommand);
            CloneComponentCommand = new RelayCommand(OnCloneComponentCommand);
            DeleteComponentCommand = new RelayCommand(OnDeleteComponentCommand);
            CSelectionChangedCommand = new RelayCommand<object>(OnCSelectionChangedCommand);
            // 设置初始laout
            Common.Models.UI.Commponent.UIComponentSubViewButtonModel model = new Common.Models.UI.Commponent.UIComponentSubViewButtonModel();

            model.UUID = Guid.NewGuid().ToString();
            model.Type = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.SubViewButton;
            // Each sub-view button starts with an empty child list; the child dialogs opened from
            // this view add to it.
            model.ComponentList = new ObservableCollection<object>();

            model.WebButtonFontSize = ConfigManager.Instance.Config.DefaultWebButtonFontSize;
            model.WebTitleFontSize = ConfigManager.Instance.Config.DefaultWebTitleFontSize;
            model.AndroidButtonFontSize = ConfigManager.Instance.Config.DefaultAndroidButtonFontSize;
            model.AndroidTitleFontSize = ConfigManager.Instance.Config.DefaultAndroidTitleFontSize;
            model.TitleFontSize = ConfigManager.Instance.Config.DefaultTitleFontSize;
            model.ButtonFontSize = ConfigManager.Instance.Config.DefaultButtonFontSize;

            Model = model;
            ComponentMenu = new ContextMenu();
            // Items are built on each open rather than once here, so every opening starts from a
            // cleared list.
            ComponentMenu.Opened += ComponentMenu_Opened;
            ComponentRowMenu = new ContextMenu();
            ComponentRowMenu.Opened += ComponentRowMenu_Opened;
        }

        private void ComponentRowMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;

            // Clearing first keeps the three entries from piling up each time the menu opens.
            contextMenu.Items.Clear();

            MenuItem newItem = new MenuItem()
            {
                Header = "编辑",
                InputGestureText = "Ctrl+E",
                Command = EditComponentCommand
            };

            contextMenu.Items.Add(newItem);

            newItem = new MenuItem()
            {
                Header = "副本",
                InputGestureText = "Ctrl+D",
                Command = CloneComponentCommand
            };

            contextMenu.Items.Add(newItem);

            newItem = new MenuItem()
            {
                Header = "删除",
                InputGestureText = "Delete",
                Command = DeleteComponentCommand
            };

            contextMenu.Items.Add(newItem);
        }

        private void ComponentMenu_Opened(object sender, RoutedEventArgs e)
        {
            var contextMenu = sender as ContextMenu;

            contextMenu.Items.Clear();

            // The menu gets a single top-level entry, whose sub-items list the component types.
            MenuItem addItem = MakeAddMenu();

            contextMenu.Items.Add(addItem);
        }

        public override void OnSaveCommand(Window window)
        {
            // Only null is refused here and for ViewTitle; an empty name or title passes.
            if (Model.Name == null)
            {
                MessageBox.Show("请输入正确的【按钮名称】");
                return;
            }

            if (Model.ViewTitle == null)
            {
                MessageBox.Show("请输入正确的【子视图标题】");
                return;
            }

            if (OrgModel != null)
            {
                // The first entry whose UUID matches is replaced; with no match, nothing changes.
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
                // In this branch the field is the same object as Model, because the Model setter
                // assigned it.
                ObjectList.Add(model);
            }

            // The stored model holds every child added through the nested dialogs, so the project
            // is saved with them.
            ProjectManager.Instance.Save(true);

            window.Close();
        }


        public void EditModel(object componentObj)
        {
            // The copy includes the nested ComponentList, so changes made here reach the outer
            // list only when OnSaveCommand swaps this model in.
            var str = JsonConvert.SerializeObject(componentObj);

            Model = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentSubViewButtonModel>(str);

            OrgModel = (Common.Models.UI.Commponent.UIComponentSubViewButtonModel)Model.Clone();
        }

        private void OnNewComponentCommand(object obj)
        {
            // Unboxes the CommandParameter; a type not handled below opens nothing.
            Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType controlType = (Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType)obj;

            if (controlType == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.Button)
            {
                // Each dialog gets this model's ComponentList, so the new child lands in the
                // sub-view, not the outer list; ShowDialog blocks until that dialog closes.
                UIButtonView win = new UIButtonView(Model.ComponentList);
                win.ShowDialog();
            }
            else if (controlType == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.WakeupButton)
            {
                UIWakeupButtonView win = new UIWakeupButtonView(Model.ComponentList);
                win.ShowDialog();
            }
            else if (controlType == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.WellcomeButton)
            {
                UIWellcomeButtonView win = new UIWellcomeButtonView(Model.ComponentList);
                win.ShowDialog();
            }
            else if (controlType == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.PowerButton)
            {
                UIPowerButtonView win = new UIPowerButtonView(Model.ComponentList);
                win.ShowDialog();
            }
            else if (controlType == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.VolumeButton)
            {
                UIVolumeButtonView win = new UIVolumeButtonView(Model.ComponentList);
                win.ShowDialog();
            }
            else if (controlType == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.UdpButton)
            {
                UIUdpButtonView win = new UIUdpButtonView(Model.ComponentList);
                win.ShowDialog();
            }

        }

        private void OnEditComponentCommand()
        {
            // Nothing selected means there is nothing to edit.
            if (componentObj == null)
            {
                return;
            }

            // The JSON round trip reads Type from any component object; the object itself is
            // passed unchanged to EditModel.
            Common.Models.UI.Commponent.UIComponentBaseModel baseModel = JsonConvert.DeserializeObject<Common.Models.UI.Commponent.UIComponentBaseModel>(JsonConvert.SerializeObject(componentObj));

            if (baseModel.Type == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.Button)
            {
                UIButtonView win = new UIButtonView(Model.ComponentList);
                // EditModel runs before ShowDialog so the dialog opens with the selected
                // component's values, and on save it replaces that component by UUID in the child
                // list.
                win.EditModel(componentObj);
                win.ShowDialog();
            }
            else if (baseModel.Type == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.PowerButton)
            {
                UIPowerButtonView win = new UIPowerButtonView(Model.ComponentList);
                win.EditModel(componentObj);
                win.ShowDialog();
            }
            else if (baseModel.Type == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.WakeupButton)
            {
                UIWakeupButtonView win = new UIWakeupButtonView(Model.ComponentList);
                win.EditModel(componentObj);
                win.ShowDialog();
            }
            else if (baseModel.Type == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.WellcomeButton)
            {
                UIWellcomeButtonView win = new UIWellcomeButtonView(Model.ComponentList);
                win.EditModel(componentObj);
                win.ShowDialog();
            }
            else if (baseModel.Type == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.VolumeButton)
            {
                UIVolumeButtonView win = new UIVolumeButtonView(Model.ComponentList);
                win.EditModel(componentObj);
                win.ShowDialog();
            }
            else if (baseModel.Type == Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.UdpButton)
            {
                UIUdpButtonView win = new UIUdpButtonView(Model.ComponentList);
                win.EditModel(componentObj);
                win.ShowDialog();
            }

        }

        private void OnCloneComponentCommand()
        {
            // Acts on the child list, using the row recorded by the last selection change.
            UIManager.Instance.CloneComponentModel(Model.ComponentList, componentObj);
        }

        private void OnDeleteComponentCommand()
        {
            // Only an explicit Yes deletes; any other answer leaves the child list as it is.
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                UIManager.Instance.DeleteComponentModel(Model.ComponentList, componentObj);
            }
        }

        private void OnCSelectionChangedCommand(object obj)
        {
            DataGrid dataGrid = (DataGrid)obj;

            // SelectedItem is null when the grid has no selection, which OnEditComponentCommand
            // checks for.
            componentObj = dataGrid.SelectedItem;
        }

        /// <summary>
        /// 创建添加控件的菜单
        /// </summary>
        private MenuItem MakeAddMenu()
        {
            // Each sub-item sends its UIComponentType to NewComponentCommand, which picks the
            // dialog to open; the order of the Add calls sets the order in the menu.
            MenuItem addSubMenuItem = new MenuItem { Header = "添加组件" };

            MenuItem newMenuItem = new MenuItem
            {
                Header = "指令按钮",
                Command = NewComponentCommand,
                CommandParameter = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.Button
            };

            addSubMenuItem.Items.Add(newMenuItem);

            newMenuItem = new MenuItem
            {
                Header = "唤醒按钮",
                Command = NewComponentCommand,
                CommandParameter = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.WakeupButton
            };

            addSubMenuItem.Items.Add(newMenuItem);

            newMenuItem = new MenuItem
            {
                Header = "输入框",
                Command = NewComponentCommand,
                CommandParameter = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.WellcomeButton
            };

            addSubMenuItem.Items.Add(newMenuItem);

            newMenuItem = new MenuItem
            {
                Header = "主机按钮",
                Command = NewComponentCommand,
                CommandParameter = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.PowerButton
            };

            addSubMenuItem.Items.Add(newMenuItem);

            newMenuItem = new MenuItem
            {
                Header = "音量按钮",
                Command = NewComponentCommand,
                CommandParameter = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.VolumeButton
            };


            addSubMenuItem.Items.Add(newMenuItem);
            newMenuItem = new MenuItem
            {
                Header = "UDP发送",
                Command = NewComponentCommand,
                CommandParameter = Common.Models.UI.Commponent.UIComponentBaseModel.UIComponentType.UdpButton
            };


            addSubMenuItem.Items.Add(newMenuItem);
            return addSubMenuItem;
        }
    }

}
