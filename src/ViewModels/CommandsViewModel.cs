/*
 * View model behind the command editor: one grid lists groups of command sets, and a second grid
 * lists the functions of the selected set. Selection handlers record the current set, its group
 * and the function DataGrid in fields. Most later commands (add, edit, run, clone, cut, copy,
 * paste, delete, move) read those fields, act through CommandManager or a modal dialog, and
 * several then persist with ProjectManager.Instance.Save(true). Function rows are loose objects,
 * so the code round-trips them through JSON to read their type, UUID or flags. Cut and copy move
 * functions between sets as a JSON ClipboardModel that records the source set and whether it was a
 * cut.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Common;
using Common.Models;
using Common.Models.Function;
using ZalvaTec.Manager;
using CommandManager = ZalvaTec.Manager.CommandManager;
using ZalvaTec.Models;
using ZalvaTec.Models.Command;
using ZalvaTec.Views;
using ZalvaTec.Views.Function;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Clipboard = System.Windows.Clipboard;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;

namespace ZalvaTec.ViewModels
{
	/// <summary>
	/// Shared selection state lives in curGroupModel, curCommandModel and FDataGrid; most handlers
	/// assume the matching selection handler has already filled them.
	/// </summary>
	public class CommandsViewModel : ObservableObject
	{
		/// <summary>
		/// 左侧面板
		/// </summary>

		private bool isLeftPanelExpanded = true;

		public ObservableCollection<ContextMenuModel> HistoryMenus { get; set; } = new ObservableCollection<ContextMenuModel>();

		/// <summary>
		/// Refilled by OnOpenGroupMenuCommand with one entry per group, each bound to
		/// MoveCommandCollectionCommand with the group as its Tag.
		/// </summary>
		public ObservableCollection<ContextMenuModel> GroupMenus { get; set; } = new ObservableCollection<ContextMenuModel>();

		/// <summary>
		/// Bound to the group grid; each selection flips that group's expanded state.
		/// </summary>
		public ICommand GSelectionChangedCommand { get; }

		public ICommand NewFunctionCommand { get; }

		public ICommand NewFunctionExtensionCommand { get; }

		/// <summary>
		/// 是否忽略该功能
		/// </summary>
		public ICommand IgonreFunctionCommand { get; }

		/// <summary>
		/// 立刻执行该功能
		/// </summary>
		public ICommand RunFunctionCommand { get; }

		/// <summary>
		/// 编辑执行功能
		/// </summary>
		public ICommand EditFunctionCommand { get; }

		/// <summary>
		/// 克隆选中的功能
		/// </summary>
		public ICommand CloneFunctionCommand { get; }

		/// <summary>
		/// 剪切选中的功能
		/// </summary>
		public ICommand CutFunctionCommand { get; }

		/// <summary>
		/// 复制选中的功能
		/// </summary>
		public ICommand CopyFunctionCommand { get; }

		/// <summary>
		/// 粘贴选中的功能
		/// </summary>
		public ICommand PasteFunctionCommand { get; }

		/// <summary>
		/// 删除选中的功能
		/// </summary>
		public ICommand DeleteFunctionCommand { get; }

		/// <summary>
		/// Menu for the function grid outside any row; its items are rebuilt on every open by
		/// FunctionMenu_Opened.
		/// </summary>
		public ContextMenu FunctionMenu
		{
			get => functionMenu;

			set
			{
				SetProperty(ref functionMenu, value);
			}
		}

		/// <summary>
		/// Menu for a function row; its items are rebuilt on every open by FunctionRowMenu_Opened.
		/// </summary>
		public ContextMenu FunctionRowMenu
		{
			get => functionRowMenu;

			set
			{
				SetProperty(ref functionRowMenu, value);
			}
		}

		/// <summary>
		/// Both this and FSelectionChangedCommand only record the function grid that later row
		/// actions read.
		/// </summary>
		public ICommand OpenFunctionMenuCommand { get; }

		public ICommand FSelectionChangedCommand { get; }

		/// <summary>
		/// Its parameter is the UUID of the command set to select.
		/// </summary>
		public ICommand JumpCommmand { get; }

		public ICommand RunCommandCollectionCommand { get; }

		public ICommand MoveCommandCollectionCommand { get; }

		public ICommand OpenGroupMenuCommand { get; }

		public ICommand CloneCommandCollectionCommand { get; }

		public ICommand DeleteCommandCollectionCommand { get; }

		public ICommand EditCommandCollectionCommand { get; }

		public ICommand CSelectionChangedCommand { get; }

		public ICommand NewGroupCommand { get; }

		public ICommand NewCommandCollectionCommand { get; }

		public ICommand StopAllCommand { get; }

		public ICommand UploadCommand { get; }

		public bool IsLeftPanelExpanded
		{
			get => isLeftPanelExpanded;

			set
			{
				SetProperty(ref isLeftPanelExpanded, value);
			}
		}

		/// <summary>
		/// Group that holds the current set, set by OnCSelectionChangedCommand and OnJumpCommand;
		/// move removes from it and clone adds into it.
		/// </summary>
		private GroupModel curGroupModel;

		/// <summary>
		/// Cut, copy, run, edit, clone and the row menu read CurCommandModel.IsRunning directly, so
		/// a set must be selected before they run.
		/// </summary>
		public CommandCollectionModel CurCommandModel
		{
			get => curCommandModel;

			set
			{
				SetProperty(ref curCommandModel, value);
			}
		}



		/// <summary>
		/// Function grid last passed in by FSelectionChangedCommand or OpenFunctionMenuCommand; row
		/// actions read its SelectedItem or SelectedItems.
		/// </summary>
		private DataGrid FDataGrid;

		private ContextMenu functionMenu = new ContextMenu();

		private ContextMenu functionRowMenu = new ContextMenu();

		/// <summary>
		/// Writes through CurCommandModel raise PropertyChanged; direct writes to this field, as in
		/// OnReload, do not.
		/// </summary>
		private CommandCollectionModel curCommandModel;

		public CommandsViewModel()
		{

			// String messages on the "LoadCCSSuccess" channel reach OnReload, which drops the
			// current set.
			WeakReferenceMessenger.Default.Register<string, string>(this, "LoadCCSSuccess", OnReload);

			if (!Directory.Exists(Helper.wwwPath))
			{
				var origin = System.Windows.Forms.Application.StartupPath + "\\www";

				CopyFolder(origin, Helper.AppDataPath("ZalvaTec"));
			}

			// Generic RelayCommand handlers receive the bound CommandParameter; the plain ones
			// take no argument and read the selection fields.
			NewFunctionCommand = new RelayCommand<object>(OnNewFunctionCommand);

			NewFunctionExtensionCommand = new RelayCommand<string>(OnNewFunctionExtensionCommand);

			IgonreFunctionCommand = new RelayCommand<object>(OnIgonreFunctionCommand);

			RunFunctionCommand = new RelayCommand(OnRunFunctionCommand);

			CloneFunctionCommand = new RelayCommand(OnCloneFunctionCommand);

			DeleteFunctionCommand = new RelayCommand(OnDeleteFunctionCommand);

			CutFunctionCommand = new RelayCommand(OnCutFunctionCommand);

			PasteFunctionCommand = new RelayCommand(OnPasteFunctionCommand);

			CopyFunctionCommand = new RelayCommand(OnCopyFunctionCommand);

			OpenFunctionMenuCommand = new RelayCommand<object>(OnOpenFunctionMenuCommand);

			FSelectionChangedCommand = new RelayCommand<object>(OnFSelectionChangedCommand);

			JumpCommmand = new RelayCommand<string>(OnJumpCommand);

			GSelectionChangedCommand = new RelayCommand<object>(OnGSelectionChangedCommand);

			EditFunctionCommand = new RelayCommand(OnEditFunctionCommand);

			RunCommandCollectionCommand = new RelayCommand<CommandCollectionModel>(OnRunCommandCollectionCommand);

			MoveCommandCollectionCommand = new RelayCommand<object>(OnMoveCommandCollectionCommand);

			CloneCommandCollectionCommand = new RelayCommand<CommandCollectionModel>(OnCloneCommandCollectionCommand);

			DeleteCommandCollectionCommand = new RelayCommand<DataGrid>(OnDeleteCommandCollectionCommand);

			OpenGroupMenuCommand = new RelayCommand(OnOpenGroupMenuCommand);

			EditCommandCollectionCommand = new RelayCommand<CommandCollectionModel>(OnEditCommandCollectionCommand);

			NewGroupCommand = new RelayCommand(OnNewGroupCommand);

			NewCommandCollectionCommand = new RelayCommand<object>(OnNewCommandCollectionCommand);

			UploadCommand = new RelayCommand(OnUploadCommand);

			CSelectionChangedCommand = new RelayCommand<CommandCollectionModel>(OnCSelectionChangedCommand);

			StopAllCommand = new RelayCommand(OnStopAllCommand);

			// Items are not built here; each Opened handler clears and rebuilds them, so enabled
			// states reflect the clipboard and run state at that moment.
			FunctionMenu = new ContextMenu();
			FunctionMenu.Opened += FunctionMenu_Opened;

			FunctionRowMenu = new ContextMenu();
			FunctionRowMenu.Opened += FunctionRowMenu_Opened;
		}

		/// <summary>
		/// The selected index is used straight as an index into GroupList, so the grid rows must be
		/// in GroupList order. A cleared selection gives -1 and returns early. Each selection flips
		/// Visible and Collapsed and saves at once.
		/// </summary>
		private void OnGSelectionChangedCommand(object obj)
		{
			var rowDataGrid = obj as DataGrid;

			if (rowDataGrid.SelectedIndex < 0)
			{
				return;
			}

			var v = ProjectManager.Instance.Project.GroupList[rowDataGrid.SelectedIndex].IsVisibility;

			ProjectManager.Instance.Project.GroupList[rowDataGrid.SelectedIndex].IsVisibility = v == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;

			ProjectManager.Instance.Save(true);
		}

		private void OnFSelectionChangedCommand(object obj)
		{
			FDataGrid = (DataGrid)obj;
		}

		/// <summary>
		/// Builds, in order: add submenu, run, an optional jump entry for RunCMD rows, edit, clone,
		/// cut, copy, paste, delete. Enabled states are set only after every item exists.
		/// </summary>
		private void FunctionRowMenu_Opened(object sender, RoutedEventArgs e)
		{
			FunctionRowMenu.Items.Clear();

			var MenuAdd = MakeAddFunctionMenu();

			FunctionRowMenu.Items.Add(MenuAdd);
			FunctionRowMenu.Items.Add(new Separator());

			var MenuRun = new System.Windows.Controls.MenuItem
			{
				Header = "执行",
				InputGestureText = "Ctrl+Enter",
				Command = RunFunctionCommand,
				Icon = MakeMenuIcon("/Resources/start.png"),
			};

			FunctionRowMenu.Items.Add(MenuRun);

			if (FDataGrid != null && FDataGrid.SelectedItem != null)
			{
				// The row may be a JObject or a typed model, so it is serialized and read back as
				// FunctionBaseModel just to get FType.
				var functionJson = JsonConvert.SerializeObject(FDataGrid.SelectedItem);

				var type = JsonConvert.DeserializeObject<FunctionBaseModel>(functionJson).FType;

				// 如果是执行指令，添加右键菜单
				if (type == FunctionBaseModel.FunctionType.RunCMD)
				{
					var jumpMenu = new System.Windows.Controls.MenuItem()
					{
						Header = "跳转到指令...",
						Command = JumpCommmand,
						Icon = MakeMenuIcon("/Resources/Share.png")
					};

					FunctionRowMenu.Items.Add(new Separator());

					var item = JsonConvert.DeserializeObject<FunctionRunCommandCollectionModel>(functionJson);

					// Jump gets a parameter only if the target set still exists; otherwise the
					// entry stays visible but disabled.
					if (CommandManager.Instance.SearchCommandUUID(item.CommandUUID))
					{
						jumpMenu.CommandParameter = item.CommandUUID;
					}
					else
					{
						jumpMenu.IsEnabled = false;
					}

					FunctionRowMenu.Items.Add(jumpMenu);

					// Jump also stays disabled while the set runs.
					jumpMenu.IsEnabled = jumpMenu.IsEnabled && !CurCommandModel.IsRunning;
				}
			}

			FunctionRowMenu.Items.Add(new Separator());

			var MenuEdit = new System.Windows.Controls.MenuItem
			{
				Header = "编辑",
				InputGestureText = "Ctrl+E", 
				Command = EditFunctionCommand,
				Icon = MakeMenuIcon("/Resources/Edit.png")
			};

			FunctionRowMenu.Items.Add(MenuEdit);

			var MenuClone = new System.Windows.Controls.MenuItem()
			{
				Header = "副本", 
				InputGestureText = "Ctrl+C",
				Command = CloneFunctionCommand,
				Icon = MakeMenuIcon("/Resources/Clone Figure.png")
			};

			FunctionRowMenu.Items.Add(MenuClone);

			var MenuCut = new System.Windows.Controls.MenuItem()
			{
				Header = "剪切",
				InputGestureText = "Ctrl+X",
				Command = CutFunctionCommand,
				Icon = MakeMenuIcon("/Resources/Cut.png")
			};

			FunctionRowMenu.Items.Add(MenuCut);

			var MenuCopy = new System.Windows.Controls.MenuItem()
			{
				Header = "复制", 
				InputGestureText = "Ctrl+C",
				Command = CopyFunctionCommand,
				Icon = MakeMenuIcon("/Resources/Copy.png")
			};

			FunctionRowMenu.Items.Add(MenuCopy);

			var MenuPaste = new System.Windows.Controls.MenuItem()
			{
				Header = "粘贴",
				InputGestureText = "Ctrl+V",
				Command = PasteFunctionCommand,
				Icon = MakeMenuIcon("/Resources/Paste.png")
			};

			FunctionRowMenu.Items.Add(MenuPaste);

			FunctionRowMenu.Items.Add(new Separator());

			var MenuDelete = new System.Windows.Controls.MenuItem()
			{
				Header = "删除", 
				InputGestureText = "Delete", 
				Command = DeleteFunctionCommand,
				Icon = MakeMenuIcon("/Resources/Delete.png")
			};

			FunctionRowMenu.Items.Add(MenuDelete);

			// Paste also needs clipboard content that CanPaste accepts, which the other entries do
			// not.
			MenuPaste.IsEnabled = CanPaste() && !CurCommandModel.IsRunning;

			// Every edit and run action is disabled while the current command set is running.
			MenuCut.IsEnabled = MenuDelete.IsEnabled = MenuRun.IsEnabled = MenuEdit.IsEnabled = MenuAdd.IsEnabled =
			MenuClone.IsEnabled = MenuCopy.IsEnabled = !CurCommandModel.IsRunning;
		}

		/// <summary>
		/// Empty-area menu: the add submenu is enabled only with a set selected, and paste is added
		/// only when CanPaste accepts the clipboard.
		/// </summary>
		private void FunctionMenu_Opened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = (ContextMenu)sender;

			menu.Items.Clear();

			var MenuAdd = MakeAddFunctionMenu();

			menu.Items.Add(MenuAdd);

			(menu.Items[0] as MenuItem).IsEnabled = curCommandModel != null;

			if (CanPaste())
			{
				menu.Items.Add(new Separator());

				// 粘贴菜单
				var MenuPaste = new System.Windows.Controls.MenuItem()
				{
					Header = "粘贴",
					InputGestureText = "Ctrl+V",
					Command = PasteFunctionCommand,
					Icon = MakeMenuIcon("/Resources/Paste.png")
				};

				menu.Items.Add(MenuPaste);

				MenuPaste.IsEnabled = curCommandModel != null && !curCommandModel.IsRunning;
			}
		}

		/// <summary>
		/// Returns true only when the clipboard text parses as a ClipboardModel and is not a cut
		/// headed back to its own set. Any exception, such as non-JSON text or a busy clipboard,
		/// yields false.
		/// </summary>
		private bool CanPaste()
		{
			try
			{
				if (!Clipboard.ContainsText())
				{
					return false;
				}

				var item = JsonConvert.DeserializeObject<ClipboardModel>(Clipboard.GetText());

				if (item == null)
				{
					return false;
				}

				// Example: functions cut from set A give false while A is selected and true once
				// set B is selected; a copy from A gives true in both.
				if (curCommandModel?.UUID == item.OriginalUUID && item.IsCut)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Scans every set of every group: the one with the UUID is marked selected, its group
		/// expanded, and it and its group become current; continue skips the deselect for it only.
		/// If no UUID matches, every set ends deselected and the current set is unchanged.
		/// </summary>
		private void OnJumpCommand(string cmduuid)
		{
			foreach (var group in ProjectManager.Instance.Project.GroupList)
			{
				foreach (var model in group.CommandList)
				{
					if (model.UUID == cmduuid)
					{
						curGroupModel = group;

						curGroupModel.IsVisibility = Visibility.Visible;

						model.IsSelected = true;

						CurCommandModel = model;
						continue;
					}

					model.IsSelected = false;
				}
			}
		}

		/// <summary>
		/// A new Image is built per call because a WPF element can have only one parent, so icons
		/// cannot be shared between menu items. The relative URI resolves against the application's
		/// resources.
		/// </summary>
		private Image MakeMenuIcon(string path)
		{
			var icon = new Image();

			var bitmap = new BitmapImage();

			bitmap.BeginInit();

			bitmap.UriSource = new Uri(path, UriKind.Relative);

			bitmap.EndInit();

			icon.Source = bitmap;

			return icon;
		}

		/// <summary>
		/// Builds the add submenu fresh for each menu open. Built-in entries pass their
		/// FunctionType to NewFunctionCommand; the extension submenu gets one entry per loaded
		/// extension.
		/// </summary>
		private System.Windows.Controls.MenuItem MakeAddFunctionMenu()
		{
			var functionMenu = new System.Windows.Controls.MenuItem()
			{
				Header = "新增功能"
			};

			var MenuWake = new System.Windows.Controls.MenuItem
			{
				Header = "唤醒",
				Command = NewFunctionCommand,
				CommandParameter = FunctionBaseModel.FunctionType.Wake
			};

			functionMenu.Items.Add(MenuWake);

			var MenuShutdown = new System.Windows.Controls.MenuItem
			{
				Header = "关机",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/shutdown.png"),
				CommandParameter = FunctionBaseModel.FunctionType.Shutdown
			};

			functionMenu.Items.Add(MenuShutdown);

			var MenuSuspend = new System.Windows.Controls.MenuItem
			{
				Header = "重启",
				Command = NewFunctionCommand,
				CommandParameter = FunctionBaseModel.FunctionType.Suspend
			};

			functionMenu.Items.Add(MenuSuspend);

			var MenuUdp = new System.Windows.Controls.MenuItem
			{
				Header = "UDP/TCP",
				Command = NewFunctionCommand,
				CommandParameter = FunctionBaseModel.FunctionType.Udp
			};

			functionMenu.Items.Add(MenuUdp);

			var MenuRunCMD = new System.Windows.Controls.MenuItem
			{
				Header = "调用指令",
				Icon = MakeMenuIcon("/Resources/source.png"),
				Command = NewFunctionCommand,
				CommandParameter = FunctionBaseModel.FunctionType.RunCMD
			};

			functionMenu.Items.Add(MenuRunCMD);

			var MenuSerial = new System.Windows.Controls.MenuItem
			{
				Header = "串口", 
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/rs-232 male.png"),
				CommandParameter = FunctionBaseModel.FunctionType.SerialPort
			};

			functionMenu.Items.Add(MenuSerial);


			var MenuVideoCtrl = new System.Windows.Controls.MenuItem
			{
				Header = "视频控制",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/videoplay.png"),
				CommandParameter = FunctionBaseModel.FunctionType.VideoCtrl
			};

			functionMenu.Items.Add(MenuVideoCtrl);

			var MenuAudioCtrl = new System.Windows.Controls.MenuItem
			{
				Header = "音频控制",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/streaming audio.png"),
				CommandParameter = FunctionBaseModel.FunctionType.AudioCtrl
			};

			functionMenu.Items.Add(MenuAudioCtrl);

			var MenuVolume = new System.Windows.Controls.MenuItem
			{
				Header = "音量控制",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/voice.png"),
				CommandParameter = FunctionBaseModel.FunctionType.Volume
			};

			functionMenu.Items.Add(MenuVolume);

			var MenuPPTCtrl = new System.Windows.Controls.MenuItem
			{
				Header = "PPT控制",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/ppt.png"),
				CommandParameter = FunctionBaseModel.FunctionType.PPTCtrl
			};

			functionMenu.Items.Add(MenuPPTCtrl);

			var MenuPDFCtrl = new System.Windows.Controls.MenuItem
			{
				Header = "PDF控制",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/pdf.png"),
				CommandParameter = FunctionBaseModel.FunctionType.PDFCtrl
			};

			functionMenu.Items.Add(MenuPDFCtrl);

			var MenuWebCtrl = new System.Windows.Controls.MenuItem
			{
				Header = "网页控制",
				Command = NewFunctionCommand,
				Icon = MakeMenuIcon("/Resources/website.png"),
				CommandParameter = FunctionBaseModel.FunctionType.WEBCtrl
			};

			functionMenu.Items.Add(MenuWebCtrl);

			var MenuProcess = new System.Windows.Controls.MenuItem
			{
				Header = "进程控制",
				Command = NewFunctionCommand,
				CommandParameter = FunctionBaseModel.FunctionType.ProcessCtrl
			};

			functionMenu.Items.Add(MenuProcess);

			var MenuExtension = new System.Windows.Controls.MenuItem
			{
				Header = "扩展"
			};

			functionMenu.Items.Add(MenuExtension);

			// Each entry passes the extension's type full name, which ExtensionManager.AddFunc
			// uses to pick the extension.
			for (int i = 0; i < ExtensionManager.Instance.ExtensionList.Count; i++)
			{
				var extension = ExtensionManager.Instance.ExtensionList[i];

				var sub = new System.Windows.Controls.MenuItem()
				{
					Header = ExtensionManager.Instance.GetFuncName(extension),
					Command = NewFunctionExtensionCommand,
					CommandParameter = extension.GetType().FullName
				};

				MenuExtension.Items.Add(sub);
			}

			return functionMenu;
		}

		/// <summary>
		/// After this runs curCommandModel is null, so the empty-area menu disables its add and
		/// paste entries until a set is selected again.
		/// </summary>
		private void OnReload(object recipient, string message)
		{
			if (curCommandModel != null)
			{
				// 取消引用，赋予新值
				curCommandModel.FunctionList = null;
				curCommandModel = null;
			}
		}

		/// <summary>
		/// obj is the boxed FunctionType from the menu's CommandParameter; any other value makes
		/// the cast throw. Each case opens a modal editor for the current set. Udp and RawUdp share
		/// one view, Wake, Shutdown and Suspend share one view that takes the type, and types with
		/// no case do nothing.
		/// </summary>
		private void OnNewFunctionCommand(object obj)
		{
			var type = (FunctionBaseModel.FunctionType)obj;

			switch (type)
			{
				case FunctionBaseModel.FunctionType.AudioCtrl:
					{
						var audioView = new FuncAudioView(curCommandModel);
						audioView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.RunCMD:
					{
						var runCommandView = new FuncRunCommandCollectionView(curCommandModel);
						runCommandView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.Wake:
				case FunctionBaseModel.FunctionType.Shutdown:
				case FunctionBaseModel.FunctionType.Suspend:
					{
						var shutdownView = new FuncShutdownView(curCommandModel, type);
						shutdownView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.Udp:
				case FunctionBaseModel.FunctionType.RawUdp:
					{
						var udpView = new FuncUdpView(curCommandModel);
						udpView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.SerialPort:
					{
						var serialView = new FuncSerialView(curCommandModel);
						serialView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.Volume:
					{
						var volumeView = new FuncVolumeView(curCommandModel);
						volumeView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.ProcessCtrl:
					{
						var processView = new FuncProcessView(curCommandModel);
						processView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.WEBCtrl:
					{
						var webCtrlView = new FuncWebView(curCommandModel);
						webCtrlView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.VideoCtrl:
					{
						var videoCtrlView = new FuncVideoView(curCommandModel);
						videoCtrlView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.PPTCtrl:
					{
						var view = new FuncPPTView(curCommandModel);
						view.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.PDFCtrl:
					{
						var view = new FuncPDFView(curCommandModel);
						view.ShowDialog();
						break;
					}
			}
		}

		private void OnNewFunctionExtensionCommand(string fullname)
		{
			ExtensionManager.Instance.AddFunc(fullname, curCommandModel);
		}

		/// <summary>
		/// Copies add new functions; cuts move them and empty the clipboard afterwards.
		/// </summary>
		private void OnPasteFunctionCommand()
		{
			if (CurCommandModel == null || CurCommandModel.IsRunning)
			{
				return;
			}

			try
			{
				var item = JsonConvert.DeserializeObject<ClipboardModel>(Clipboard.GetText());

				if (item == null)
				{
					return;
				}

				// Repeats the CanPaste rule because the shortcut can fire without the menu having
				// checked it.
				if (curCommandModel.UUID == item.OriginalUUID && item.IsCut)
				{
					return;
				}

				if (!item.IsCut)
				{
					// The clipboard text is the JSON written by CopyFunction, where each entry is
					// itself a JSON string of one function. The cast relies on each entry of
					// ClipboardModel.FunctionList being a string; any other shape throws and is
					// only logged.
					foreach (var val in item.FunctionList)
					{
						string json = (string)val;
						var jobject = JObject.Parse(json);

						// A copy gets a fresh UUID so it is distinct from the function it came
						// from; a cut keeps its UUID because the source entry is removed.
						jobject["UUID"] = System.Guid.NewGuid().ToString();

						curCommandModel.FunctionList.Add(jobject);
					}
				}
				else
				{
					foreach (var val in item.FunctionList)
					{
						string json = (string)val;
						var jobject = JObject.Parse(json);

						curCommandModel.FunctionList.Add(jobject);

						// Removes each moved function from the set named by OriginalUUID.
						CommandManager.Instance.DeleteFunction(item.OriginalUUID, jobject);
					}

					// A cut is pasted once; pasting it again would duplicate the functions with
					// the same UUIDs.
					Clipboard.Clear();
				}

				// Saved once after all entries are added.
				ProjectManager.Instance.Save(true);
			}
			catch (Exception ex)
			{
				// An exception skips the Save call, though entries already added stay in the list.
				DebugManager.Instance.LogErrorOutput(ex.Message);
			}
		}

		private void OnOpenFunctionMenuCommand(object obj)
		{
			FDataGrid = obj as DataGrid;
		}

		/// <summary>
		/// Only writes the clipboard; removing from the source set happens when the cut is pasted.
		/// </summary>
		private void OnCutFunctionCommand()
		{
			if (FDataGrid == null || FDataGrid.SelectedItems.Count == 0 || CurCommandModel.IsRunning)
			{
				return;
			}

			CopyFunction(FDataGrid, true);
		}

		private void OnCopyFunctionCommand()
		{
			if (FDataGrid == null || FDataGrid.SelectedItems.Count == 0 || CurCommandModel.IsRunning)
			{
				return;
			}

			CopyFunction(FDataGrid, false);
		}

		/// <summary>
		/// Each selected row is serialized to its own JSON string and stored in FunctionList, then
		/// the whole model is serialized again. Example: two rows cut from set A give an object
		/// whose FunctionList holds two JSON strings, with OriginalUUID A and IsCut true. The
		/// clipboard is cleared before the new text is set.
		/// </summary>
		private void CopyFunction(DataGrid dataGrid, bool isCut)
		{
			var clipboardModel = new ClipboardModel
			{
				FunctionList = new List<object>(),
				OriginalUUID = curCommandModel.UUID,
				IsCut = isCut
			};

			for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
			{
				var json = JsonConvert.SerializeObject(dataGrid.SelectedItems[i]);

				clipboardModel.FunctionList.Add(json);
			}

			var clipboardJson = JsonConvert.SerializeObject(clipboardModel, Formatting.Indented);

			Clipboard.Clear();

			Clipboard.SetText(clipboardJson);
		}

		/// <summary>
		/// After confirming with the selection count, deletes from the last selected item down to
		/// the first, since each removal can shrink SelectedItems; saves once at the end.
		/// </summary>
		private void OnDeleteFunctionCommand()
		{
			if (FDataGrid != null && FDataGrid.SelectedItems.Count > 0 && !CurCommandModel.IsRunning)
			{
				if (MessageBox.Show("确认删除 " + FDataGrid.SelectedItems.Count + " 条功能?", "提示", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
				{
					for (int i = FDataGrid.SelectedItems.Count - 1; i >= 0; i--)
					{
						CommandManager.Instance.DeleteFunction(curCommandModel.UUID, FDataGrid.SelectedItems[i]);
					}

					ProjectManager.Instance.Save(true);
				}
			}
		}

		/// <summary>
		/// Only SelectedItem, the first of a multi-row selection, is duplicated into the current
		/// set.
		/// </summary>
		private void OnCloneFunctionCommand()
		{
			if (FDataGrid == null || FDataGrid.SelectedItems.Count == 0 || CurCommandModel.IsRunning)
			{
				return;
			}

			CommandManager.Instance.AddFunctionToCommandCollectionModel(curCommandModel.FunctionList, FDataGrid.SelectedItem);

			ProjectManager.Instance.Save(true);
		}

		/// <summary>
		/// Runs only the first selected function, on a new thread so the UI thread does not wait on
		/// it.
		/// </summary>
		private void OnRunFunctionCommand()
		{
			if (FDataGrid == null || FDataGrid.SelectedItems.Count == 0 || CurCommandModel.IsRunning)
			{
				return;
			}

			var model = new RunFunctionModel(FDataGrid.SelectedItem, false, true, "");

			var thread = new Thread(CommandManager.Instance.RunFunction);

			thread.Start(model);
		}

		/// <summary>
		/// Builds a JObject copy of the row, flips its CanRun, and swaps it in for the list entry
		/// whose UUID matches. The row must carry a boolean CanRun, or the cast throws. If no UUID
		/// matches, the list is unchanged but still saved.
		/// </summary>
		private void OnIgonreFunctionCommand(object cmd)
		{
			if (cmd != null)
			{
				var jObject = JObject.FromObject(cmd);

				var uuid = (string)jObject["UUID"];

				var v = (bool)jObject["CanRun"];

				jObject["CanRun"] = !v;

				var functionList = curCommandModel.FunctionList;

				for (int i = 0; i < functionList.Count; i++)
				{
					var json = JsonConvert.SerializeObject(functionList[i]);

					var model = JsonConvert.DeserializeObject<FunctionBaseModel>(json);

					if (model.UUID == uuid)
					{
						functionList[i] = jObject;
						break;
					}
				}

				ProjectManager.Instance.Save(true);
			}
		}

		/// <summary>
		/// Reads FType from a JSON round trip, then deserializes the same JSON into the matching
		/// concrete model and loads it into the editor with EditModel before the dialog opens.
		/// </summary>
		private void OnEditFunctionCommand()
		{
			if (FDataGrid == null || FDataGrid.SelectedItems.Count == 0 || CurCommandModel.IsRunning)
			{
				return;
			}

			var json = JsonConvert.SerializeObject(FDataGrid.SelectedItem);

			var model = JsonConvert.DeserializeObject<FunctionBaseModel>(json);
			var type = model.FType;

			switch (type)
			{
				case FunctionBaseModel.FunctionType.AudioCtrl:
					{
						var item = JsonConvert.DeserializeObject<FunctionAudioModel>(json);

						var audioView = new FuncAudioView(curCommandModel);
						audioView.EditModel(item);
						audioView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.RunCMD:
					{
						var item = JsonConvert.DeserializeObject<FunctionRunCommandCollectionModel>(json);

						var runCommmandView = new FuncRunCommandCollectionView(curCommandModel);
						runCommmandView.EditModel(item);
						runCommmandView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.Wake:
				case FunctionBaseModel.FunctionType.Shutdown:
				case FunctionBaseModel.FunctionType.Suspend:
					{
						var item = JsonConvert.DeserializeObject<FunctionClientModel>(json);

						var view = new FuncShutdownView(curCommandModel, model.FType);
						view.EditModel(item);
						view.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.Udp:
				case FunctionBaseModel.FunctionType.RawUdp:
					var udpModel = JsonConvert.DeserializeObject<FunctionUdpModel>(json);

					var udpView = new FuncUdpView(curCommandModel);
					udpView.EditModel(udpModel);
					udpView.ShowDialog();

					break;

				case FunctionBaseModel.FunctionType.VideoCtrl:
					var videoModel = JsonConvert.DeserializeObject<FunctionVideoModel>(json);

					var videoView = new FuncVideoView(curCommandModel);
					videoView.EditModel(videoModel);
					videoView.ShowDialog();

					break;

				case FunctionBaseModel.FunctionType.Volume:
					{
						var item = JsonConvert.DeserializeObject<FunctionVolumeModel>(json);

						var volumeView = new FuncVolumeView(curCommandModel);
						volumeView.EditModel(item);
						volumeView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.SerialPort:
					{
						var item = JsonConvert.DeserializeObject<FunctionSerialModel>(json);

						var serialView = new FuncSerialView(curCommandModel);
						serialView.EditModel(item);
						serialView.ShowDialog();
						break;
					}

				case FunctionBaseModel.FunctionType.PPTCtrl:
					{
						var item = JsonConvert.DeserializeObject<FunctionPPTModel>(json);

						var view = new FuncPPTView(curCommandModel);
						view.EditModel(item);
						view.ShowDialog();

						break;
					}

				case FunctionBaseModel.FunctionType.PDFCtrl:
					{
						var item = JsonConvert.DeserializeObject<FunctionPDFModel>(json);

						var view = new FuncPDFView(curCommandModel);
						view.EditModel(item);
						view.ShowDialog();

						break;
					}

				case FunctionBaseModel.FunctionType.WEBCtrl:
					{
						var item = JsonConvert.DeserializeObject<FunctionWebModel>(json);

						var view = new FuncWebView(curCommandModel);
						view.EditModel(item);
						view.ShowDialog();

						break;
					}

				case FunctionBaseModel.FunctionType.ProcessCtrl:
					{
						var item = JsonConvert.DeserializeObject<FunctionProcessModel>(json);

						var view = new FuncProcessView(curCommandModel);
						view.EditModel(item);
						view.ShowDialog();

						break;
					}

				// Extension functions have no view here; ExtensionManager opens their editor.
				case FunctionBaseModel.FunctionType.Extension:
					var extensionModel = JsonConvert.DeserializeObject<FunctionExtensionModel>(json);

					ExtensionManager.Instance.EditFunc(extensionModel, curCommandModel);

					break;
			}
		}

		private void OnNewGroupCommand()
		{
			var view = new GroupView();
			view.ShowDialog();
		}

		/// <summary>
		/// When called with a group, the new-set dialog opens with that group already chosen.
		/// </summary>
		private void OnNewCommandCollectionCommand(object obj)
		{
			var view = new CommandCollectionView();

			if (obj != null)
			{
				view.SelectedGroup(obj as GroupModel);
			}

			view.ShowDialog();
		}

		private void OnStopAllCommand()
		{
			CommandManager.Instance.StopAllCommand(true);
		}

		private void OnUploadCommand()
		{
			var thread = new Thread(ServerManager.Instance.UploadFile);
			thread.Start();
		}

		/// <summary>
		/// IsOutput of the set is passed on to the run request; CommandManager decides whether it
		/// may run.
		/// </summary>
		private void OnRunCommandCollectionCommand(CommandCollectionModel cmd)
		{
			if (cmd == null) return;

			RunCommandModel model = new RunCommandModel(cmd, true, cmd.IsOutput, true);

			CommandManager.Instance.CheckAndRunCommand(model, CommandManager.CommandRunType.Run);
		}

		/// <summary>
		/// The grid may pass a different instance, so the set is looked up by UUID and
		/// CurCommandModel ends as the project's own object, with curGroupModel its group. Example:
		/// selecting set B in group 2 marks only B selected and makes group 2 current.
		/// </summary>
		private void OnCSelectionChangedCommand(CommandCollectionModel ccm)
		{
			if (ccm == null)
			{
				return;
			}

			CurCommandModel = ccm;

			foreach (var group in ProjectManager.Instance.Project.GroupList)
			{
				foreach (var model in group.CommandList)
				{
					if (model.UUID == CurCommandModel.UUID)
					{
						model.IsSelected = true;

						CurCommandModel = model;

						curGroupModel = group;
						continue;
					}

					model.IsSelected = false;
				}
			}
		}

		/// <summary>
		/// The target must be a GroupModel, from the menu entry's Tag. The set is added to the
		/// target before it is removed from curGroupModel; the current group's entry is disabled in
		/// OnOpenGroupMenuCommand, so the two groups differ.
		/// </summary>
		private void OnMoveCommandCollectionCommand(object value)
		{
			var group = value as GroupModel;

			curCommandModel.GroupId = group.Id;

			group.CommandList.Add(curCommandModel);

			curGroupModel.CommandList.Remove(curCommandModel);

			ProjectManager.Instance.Save(true);
		}

		/// <summary>
		/// Cleared first so no entries remain when no set is selected. Group names are stored as
		/// UTF-8 bytes and decoded for display.
		/// </summary>
		private void OnOpenGroupMenuCommand()
		{
			GroupMenus.Clear();

			if (curCommandModel == null)
			{
				return;
			}

			Console.WriteLine("OnCommandGroupMenuCommand");

			foreach (var item in ProjectManager.Instance.Project.GroupList)
			{
				var m = new ContextMenuModel
				{
					Name = Encoding.UTF8.GetString(item.Name),
					IsEnabled = !(item.Id == curCommandModel.GroupId),
					Command = MoveCommandCollectionCommand,
					Tag = item
				};

				GroupMenus.Add(m);
			}
		}

		/// <summary>
		/// The clone goes into curGroupModel, the group of the current set, and is saved only when
		/// CloneCommandCollectionModel reports success.
		/// </summary>
		private void OnCloneCommandCollectionCommand(CommandCollectionModel cmd)
		{
			if (cmd == null) return;

			if (CommandManager.Instance.CloneCommandCollectionModel(curGroupModel, cmd))
			{
				ProjectManager.Instance.Save(true);
			}
		}

		private void OnEditCommandCollectionCommand(CommandCollectionModel cmd)
		{
			ShowCommandCollectionView(cmd);
		}

		/// <summary>
		/// Refuses while the current set runs, even if other sets are selected.
		/// </summary>
		private void OnDeleteCommandCollectionCommand(DataGrid dataGrid)
		{

			if (CurCommandModel == null || CurCommandModel.IsRunning)
			{
				return;
			}

			if (dataGrid.SelectedItems.Count > 0)
			{
				if (MessageBox.Show("确认删除 " + dataGrid.SelectedItems.Count + " 条指令集?",
					"提示",
					MessageBoxButton.YesNo,
					MessageBoxImage.Warning) == MessageBoxResult.Yes)
				{
					// Walks the selection backwards because removing a set shrinks SelectedItems.
					for (int i = dataGrid.SelectedItems.Count - 1; i >= 0; i--)
					{
						// The grid is the nested one of a group row, so its DataContext is that group.
						CommandManager.Instance.DeleteCommandCollection((GroupModel)dataGrid.DataContext, (CommandCollectionModel)dataGrid.SelectedItems[i]);
					}

					ProjectManager.Instance.Save(true);
				}
			}
		}

		/// <summary>
		/// Opens the set dialog preloaded with the given set; null does nothing.
		/// </summary>
		public void ShowCommandCollectionView(CommandCollectionModel cmd)
		{
			if (cmd == null) return;

			var view = new CommandCollectionView();

			view.Load(cmd);
			view.ShowDialog();
		}

		/// <summary>
		/// Copies sourceFolder into destFolder under a subfolder named after the source, and
		/// returns 1 on success or shows the error and returns 0. Example: copying C:\app\www into
		/// D gives D\www; a subfolder img is created as D\www\img and filled by a nested call with
		/// D\www as its destination. File.Copy does not overwrite, so an existing target file
		/// throws. A nested call that fails reports its own error, and the outer loop goes on.
		/// </summary>
		public int CopyFolder(string sourceFolder, string destFolder)
		{
			try
			{
				//获取要复制文件夹的名字
				string folderName = Path.GetFileName(sourceFolder);
				//获取要复制文件夹的路径
				string sDir = Path.Combine(destFolder, folderName);

				//获取传过来的所有目录和文件的路径
				var files = Directory.GetFileSystemEntries(sourceFolder);

				for (int i = 0; i < files.Length; i++)
				{
					string file = files[i];
					//对获取的路径进行判断是否是文件夹
					if (Directory.Exists(file))
					{
						//获取文件夹名字
						string dir = Path.Combine(sDir, Path.GetFileName(file));
						//创建文件夹文件夹
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}
						//在进行递归操作复制操作
						CopyFolder(file, sDir);
					}
					else
					{
						//获取文件的名字
						string dir = Path.Combine(sDir, Path.GetFileName(file));
						if (!Directory.Exists(sDir))
						{
							Directory.CreateDirectory(sDir);
						}
						System.IO.File.Copy(file, dir);//复制文件
					}
				}
				return 1;//返回1代表复制成功
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return 0;//这是失败
			}
		}
	}
}
