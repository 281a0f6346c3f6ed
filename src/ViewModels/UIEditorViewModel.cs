/*
 * Drives a three-level UI editor: main sections, their sub-sections, and each sub-section's
 * components, shown in linked grids. The selection commands store the chosen main section,
 * sub-section and component in fields. Every new, edit, clone and delete command acts on whatever
 * is stored there, so the grid selection has to be made first. Most changes are followed by
 * ProjectManager.Save(true). The context menus are rebuilt each time they open, so their items
 * follow the current selection. The class also uploads a PNG logo and sends it to connected
 * non-KXY clients, and it clears the lists when a "LoadCCSSuccess" message arrives.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Common;
using Common.Models.UI;
using Common.Models.UI.Commponent;
using ZalvaTec.Manager;
using ZalvaTec.Views.UI;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalvaTec.ViewModels
{
    public class UIEditorViewModel : ObservableObject
    {
        public ICommand UpdateUIToClient { get; }
        public ICommand UpdateLogoToClient { get; }
        public ICommand MSelectionChangedCommand { get; }
        public ICommand SSelectionChangedCommand { get; }
        public ICommand CSelectionChangedCommand { get; }
        public ICommand MainEnableCommand { get; }
        public ICommand SubEnableCommand { get; }
        public ICommand SubNewCommand { get; }
        public ICommand SubEditCommand { get; }
        public ICommand SubCloneCommand { get; }
        public ICommand SubDeleteCommand { get; }
        public ICommand ComponentNewCommand { get; }
        public ICommand ComponentExtensionNewCommand { get; }
        public ICommand ComponentEditCommand { get; }
        public ICommand ComponentCloneCommand { get; }
        public ICommand ComponentDeleteCommand { get; }

        /// <summary>
        /// The three menus are created once in the constructor; their items are rebuilt in the
        /// Opened handlers.
        /// </summary>
        private ContextMenu componentMenu;
        public ContextMenu ComponentMenu { get => componentMenu; set => SetProperty(ref componentMenu, value); }
        private ContextMenu componentRowMenu;
        public ContextMenu ComponentRowMenu { get => componentRowMenu; set => SetProperty(ref componentRowMenu, value); }
        private ContextMenu subContextMenu;
        public ContextMenu SubContextMenu { get => subContextMenu; set => SetProperty(ref subContextMenu, value); }

        /// <summary>
        /// Set by OnMSelectionChangedCommand and becomes null when the main grid loses its
        /// selection; the sub-section commands read mainSectionModel.SubSectionList from it.
        /// </summary>
        private UIMainSectionModel mainSectionModel;
        /// <summary>
        /// Reset to null whenever another main section is selected, so component commands cannot
        /// act on a sub-section of a different main section.
        /// </summary>
        private UISubSectionModel subSectionModel;
        /// <summary>
        /// Held as object because component lists mix several model types; edit, clone and delete
        /// act on this, not on their command parameter.
        /// </summary>
        private object componentObj;

        /// <summary>
        /// SubList is the selected main section's own SubSectionList, not a copy, so changes
        /// through it change the project model directly.
        /// </summary>
        private ObservableCollection<UISubSectionModel> subList;
        public ObservableCollection<UISubSectionModel> SubList { get => subList; set => SetProperty(ref subList, value); }
        private ObservableCollection<object> componentList;
        public ObservableCollection<object> ComponentList { get => componentList; set => SetProperty(ref componentList, value); }

        public UIEditorViewModel()
        {
            // The "LoadCCSSuccess" string is the messenger token; the weak messenger does not keep
            // this view model alive.
            WeakReferenceMessenger.Default.Register<object, string, string>(this, "LoadCCSSuccess", OnReload);

            MainEnableCommand = new RelayCommand<UIMainSectionModel>(OnMainEnableCommand);

            UpdateUIToClient = new RelayCommand(OnUpdateUIToClient);
            UpdateLogoToClient = new RelayCommand(OnUpdateLogoToClient);
            MSelectionChangedCommand = new RelayCommand<object>(OnMSelectionChangedCommand);
            SSelectionChangedCommand = new RelayCommand<object>(OnSSelectionChangedCommand);
            CSelectionChangedCommand = new RelayCommand<object>(OnCSelectionChangedCommand);

            SubEnableCommand = new RelayCommand<UISubSectionModel>(OnSubEnableCommand);
            SubEditCommand = new RelayCommand(OnSubEditCommand);
            SubCloneCommand = new RelayCommand(OnSubCloneCommand);
            SubDeleteCommand = new RelayCommand(OnSubDeleteCommand);
            SubNewCommand = new RelayCommand(OnSubNewCommand);
            ComponentNewCommand = new RelayCommand<object>(OnComponentNewCommand);
            ComponentEditCommand = new RelayCommand(OnComponentEditCommand);
            ComponentCloneCommand = new RelayCommand<object>(OnComponentCloneCommand);
            ComponentDeleteCommand = new RelayCommand<object>(OnComponentDeleteCommand);

            // Opened handlers fill these menus lazily, so each opening reflects the current
            // selection.
            ComponentMenu = new ContextMenu();
            ComponentMenu.Opened += ComponentMenu_Opened;
            ComponentRowMenu = new ContextMenu();
            ComponentRowMenu.Opened += ComponentRowMenu_Opened;
            SubContextMenu = new ContextMenu();
            SubContextMenu.Opened += SubContextMenu_Opened;

            ComponentExtensionNewCommand = new RelayCommand<string>(OnComponentExtensionNewCommand);
        }

        /// <summary>
        /// The ShowDialog result is not checked; on cancel FileName stays empty, and the check
        /// below skips the upload.
        /// </summary>
        private void OnUpdateLogoToClient()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = @"c:\desktop";
            fileDialog.Filter = "图片文件|*.png";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;
            fileDialog.ShowDialog();
            string path = fileDialog.FileName;
            if (path != "")
            {
                FileInfo fileInfo = new FileInfo(path);
                Console.WriteLine("文件大小：" + fileInfo.Length);
                // The limit is 1024 * 2000 = 2,048,000 bytes, so a file of exactly 2,048,000 bytes
                // passes and one byte more is rejected.
                if (fileInfo.Length > 1024 * 2000)
                {
                    MessageBox.Show("上传失败，图片文件必须小于2M");
                    return;
                }

                // The existing logo is overwritten before the broadcast, so the local copy is
                // replaced even if no client receives it.
                File.Copy(path, Helper.wwwPath + "\\images\\logo.png", true);

                int logoSendCount = UpdateLogoToAllPad(path);
                MessageBox.Show($"共同步 {logoSendCount} 台移动设备");
            }
        }

        /// <summary>
        /// Reads the whole file into memory, wraps it as Base64 in a UILogoModel and frames it once
        /// with the "LOGO" header. The same bytes then go to every connected non-KXY session. The
        /// count returned is the number of sessions sent to.
        /// </summary>
        private int UpdateLogoToAllPad(string path)
        {
            int sendCount = 0;
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            // The int cast is within range because the caller rejects files over about 2 MB.
            int fileLength = (int)fileStream.Length;
            byte[] buffer = new byte[fileLength];
            fileStream.Read(buffer, 0, fileLength);
            UILogoModel model = new UILogoModel
            {
                Content = Convert.ToBase64String(buffer),
            };

            byte[] bytes = Helper.MakeHeader8ByteData("LOGO", model);

            foreach (var session in ServerManager.Instance.GetAllSessions())
            {
                // A session is counted before TrySend, and its result is ignored, so the count
                // reports attempts rather than confirmed deliveries.
                if (session.Type != Common.Models.Client.ClientModel.ClientType.KXY && session.Connected)
                {
                    sendCount++;
                    session.TrySend(bytes, 0, bytes.Length);
                }
            }
            fileStream.Close();
            return sendCount;
        }

        private void OnUpdateUIToClient()
        {
            // The dialog is modal, so the editor waits until it closes.
            UIUpdateToClientView window = new UIUpdateToClientView();
            window.ShowDialog();
        }

        /// <summary>
        /// The toggle is saved at once, with no confirmation.
        /// </summary>
        private void OnMainEnableCommand(UIMainSectionModel model)
        {
            model.Enable = !model.Enable;
            ProjectManager.Instance.Save(true);
        }

        /// <summary>
        /// Clear empties the collection objects themselves, which are the previously loaded
        /// section's own lists, instead of dropping the references; the three selection fields keep
        /// their values.
        /// </summary>
        private void OnReload(object recipient, string message)
        {
            if (SubList != null) SubList.Clear();
            if (ComponentList != null) ComponentList.Clear();
        }

        /// <summary>
        /// InputGestureText only shows the shortcut text in the menu; it does not bind the keys.
        /// </summary>
        private void ComponentRowMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            contextMenu.Items.Clear();

            var editMenu = new MenuItem { Header = "编辑", InputGestureText = "Ctrl+E", Command = ComponentEditCommand };
            contextMenu.Items.Add(editMenu);
            var cloneMenu = new MenuItem { Header = "副本", InputGestureText = "Ctrl+D", Command = ComponentCloneCommand };
            contextMenu.Items.Add(cloneMenu);
            var deleteMenu = new MenuItem { Header = "删除", InputGestureText = "Delete", Command = ComponentDeleteCommand };
            contextMenu.Items.Add(deleteMenu);
        }

        private void ComponentMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            contextMenu.Items.Clear();
            var newMenu = MakeAddMenu();
            // New components go into subSectionModel.ComponentList, so the add menu stays disabled
            // until a sub-section is selected.
            newMenu.IsEnabled = subSectionModel != null;
            contextMenu.Items.Add(newMenu);
        }

        private void OnComponentDeleteCommand(object obj)
        {
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // Acts on the stored subSectionModel and componentObj; obj is ignored, so both
                // grids need a selection first.
                UIManager.Instance.DeleteComponentModel(subSectionModel.ComponentList, componentObj);
                ProjectManager.Instance.Save(true);
            }
        }

        private void OnComponentCloneCommand(object obj)
        {
            // Like delete, this copies the stored componentObj into the selected sub-section's
            // list and ignores obj.
            UIManager.Instance.CloneComponentModel(subSectionModel.ComponentList, componentObj);
            ProjectManager.Instance.Save(true);
        }

        private void OnComponentEditCommand()
        {
            if (componentObj == null)
            {
                return;
            }

            // componentObj's concrete type varies, so it is round-tripped through JSON into the
            // base model just to read Type; a power-button model, for example, yields POWERBUTTON
            // and opens UIPowerButtonView.
            string json = JsonConvert.SerializeObject(componentObj);
            var type = JsonConvert.DeserializeObject<UIComponentBaseModel>(json).Type;
            switch (type)
            {
                case UIComponentBaseModel.UIComponentType.BUTTON:
                    {
                        // Each editor gets the list it writes back into, and EditModel hands it
                        // the selected object.
                        var win = new UIButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.POWERBUTTON:
                    {
                        var win = new UIPowerButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.WAKEUPBUTTON:
                    {
                        var win = new UIWakeupButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.WELLCOMETEXT:
                    {
                        var win = new UIWellcomeButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.VOLUMEBUTTON:
                    {
                        var win = new UIVolumeButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.UDP:
                    {
                        var win = new UIUdpButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.SUBVIEW:
                    {
                        var win = new UISubViewButtonView(subSectionModel.ComponentList);
                        win.EditModel(componentObj);
                        win.ShowDialog();

                    }
                    break;
                case UIComponentBaseModel.UIComponentType.EXTENSION:
                    {
                        // Extensions receive a new object deserialized from the JSON, and
                        // componentList is the same collection that OnSSelectionChangedCommand
                        // took from subSectionModel.
                        var model = JsonConvert.DeserializeObject<UIComponentSwitchButtonModel>(json);
                        ExtensionManager.Instance.EditUI(model, componentList);

                    }
                    break;
                // Types without a case do nothing.
                default:
                    break;
            }
        }

        private void OnComponentNewCommand(object obj)
        {
            // obj is the enum CommandParameter set in MakeAddMenu; the cast throws for anything
            // else. EXTENSION has no case here because extensions use
            // ComponentExtensionNewCommand.
            switch ((UIComponentBaseModel.UIComponentType)obj)
            {
                case UIComponentBaseModel.UIComponentType.BUTTON:
                    {
                        // Only the target list is passed; with no EditModel call, the dialog
                        // creates a new component.
                        UIButtonView win = new UIButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                case UIComponentBaseModel.UIComponentType.POWERBUTTON:
                    {
                        UIPowerButtonView win = new UIPowerButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                case UIComponentBaseModel.UIComponentType.WAKEUPBUTTON:
                    {
                        UIWakeupButtonView win = new UIWakeupButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                case UIComponentBaseModel.UIComponentType.WELLCOMETEXT:
                    {
                        UIWellcomeButtonView win = new UIWellcomeButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                case UIComponentBaseModel.UIComponentType.VOLUMEBUTTON:
                    {
                        UIVolumeButtonView win = new UIVolumeButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                case UIComponentBaseModel.UIComponentType.UDP:
                    {
                        UIUdpButtonView win = new UIUdpButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                case UIComponentBaseModel.UIComponentType.SUBVIEW:
                    {
                        UISubViewButtonView win = new UISubViewButtonView(subSectionModel.ComponentList);
                        win.ShowDialog();
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnSubEnableCommand(UISubSectionModel model)
        {
            // The toggle is saved at once, with no confirmation.
            model.Enable = !model.Enable;
            ProjectManager.Instance.Save(true);
        }

        private void SubContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu contextMenu = sender as ContextMenu;
            contextMenu.Items.Clear();
            var newMenu = new MenuItem { Header = "添加子板块", Command = SubNewCommand };
            // Adding is disabled when no main section is selected or when GetCTitle returns
            // exactly "展厅控制".
            if (mainSectionModel == null || mainSectionModel.GetCTitle() == "展厅控制")
            {
                newMenu.IsEnabled = false;
            }
            contextMenu.Items.Add(newMenu);
        }

        private void OnSubNewCommand()
        {
            // Returns without opening a dialog when no main section is selected.
            if (mainSectionModel == null) return;
            UISubSectionView win = new UISubSectionView(mainSectionModel.SubSectionList);
            win.ShowDialog();
        }

        private void OnSubDeleteCommand()
        {
            if (MessageBox.Show("确认删除?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                // The component grid is detached before the sub-section is removed, so it no
                // longer shows the removed entry's components.
                ComponentList = null;
                UIManager.Instance.DeleteSubSectionModel(mainSectionModel.SubSectionList, subSectionModel);
                
                ProjectManager.Instance.Save(true);
            }
        }

        private void OnSubCloneCommand()
        {
            // Copies the stored subSectionModel into the selected main section's list, then saves.
            UIManager.Instance.CloneSubSectionModel(mainSectionModel.SubSectionList, subSectionModel);
            ProjectManager.Instance.Save(true);
        }

        private void OnSubEditCommand()
        {
            UISubSectionView win = new UISubSectionView(mainSectionModel.SubSectionList);
            // EditModel receives the live entry from the list, and the dialog is told to edit
            // rather than add.
            win.EditModel(subSectionModel);
            win.ShowDialog();
        }

        private void OnMSelectionChangedCommand(object obj)
        {
            // The command parameter is the DataGrid itself, and its SelectedItem becomes the new
            // selection.
            var dataGrid = obj as DataGrid;
            mainSectionModel = dataGrid.SelectedItem as UIMainSectionModel;

            // When the selection becomes null, mainSectionModel is null but SubList, ComponentList
            // and subSectionModel keep their old values.
            if (mainSectionModel != null)
            {
                SubList = mainSectionModel.SubSectionList;
                ComponentList = null;
                subSectionModel = null;
            }
        }

        private void OnSSelectionChangedCommand(object obj)
        {
            var dataGrid = obj as DataGrid;
            // A cleared sub-section selection also clears ComponentList below, which disables the
            // add-component menu through subSectionModel.
            subSectionModel = dataGrid.SelectedItem as UISubSectionModel;

            if (subSectionModel != null)
            {
                ComponentList = subSectionModel.ComponentList;
            }
            else
            {
                ComponentList = null;
            }
        }

        private void OnCSelectionChangedCommand(object obj)
        {
            var dataGrid = obj as DataGrid;
            // Overwritten on every change, including to null, which OnComponentEditCommand checks
            // before reading it.
            componentObj = dataGrid.SelectedItem;
        }


        /// <summary>
        /// Builds a fresh menu on each call. Each built-in entry carries its component type as
        /// CommandParameter for OnComponentNewCommand's switch. Extension entries appear only where
        /// ShowUIMenu returns true and carry the extension's full type name; the "扩展" submenu is
        /// added even if it ends up empty.
        /// </summary>
        private MenuItem MakeAddMenu()
        {
            var menu = new MenuItem { Header = "添加组件" };

            var subMenu = new MenuItem { Header = "指令按钮", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.BUTTON };
            menu.Items.Add(subMenu);
            subMenu = new MenuItem { Header = "唤醒按钮", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.WAKEUPBUTTON };
            menu.Items.Add(subMenu);
            subMenu = new MenuItem { Header = "输入框", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.WELLCOMETEXT };
            menu.Items.Add(subMenu);
            subMenu = new MenuItem { Header = "主机按钮", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.POWERBUTTON };
            menu.Items.Add(subMenu);
            subMenu = new MenuItem { Header = "音量拖动条", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.VOLUMEBUTTON };
            menu.Items.Add(subMenu);
            subMenu = new MenuItem { Header = "UDP发送", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.UDP };
            menu.Items.Add(subMenu);
            subMenu = new MenuItem { Header = "子视图", Command = ComponentNewCommand, CommandParameter = UIComponentBaseModel.UIComponentType.SUBVIEW };
            menu.Items.Add(subMenu);

            var extSubMenu = new MenuItem { Header = "扩展" };
            menu.Items.Add(extSubMenu);
            for (int i = 0; i < ExtensionManager.Instance.ExtensionList.Count; i++)
            {
                var extension = ExtensionManager.Instance.ExtensionList[i];
                if (ExtensionManager.Instance.ShowUIMenu(extension))
                {
                    var subExtMenu = new MenuItem { Header = ExtensionManager.Instance.GetFuncName(extension), Command = ComponentExtensionNewCommand, CommandParameter = extension.GetType().FullName };
                    extSubMenu.Items.Add(subExtMenu);
                }
            }

            return menu;
        }

        private void OnComponentExtensionNewCommand(string fullName)
        {
            // componentList is the collection shown in the component grid, so an added extension
            // component lands in the selected sub-section.
            ExtensionManager.Instance.AddUI(fullName, componentList);
        }
    }
}
