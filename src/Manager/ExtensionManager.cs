/*
 * Finds plug-ins at run time. Each file under Common.Helper.ExPath whose name ends in .dll is
 * loaded, and every type implementing an interface named IExtension is instantiated into
 * ExtensionList. Any of its optional events that the plug-in declares (output, add/update
 * function, add/update UI, send to serial, send to pad) are wired to handlers here. All later
 * calls go through reflection and pick a plug-in by comparing its type's full name with a FullName
 * taken from a model or argument. AddFunc/EditFunc and AddUI/EditUI first store the target command
 * collection or component list in fields, so the callbacks the plug-in raises afterwards change
 * that collection and save the project. Plug-in results are turned into strings, with fallback
 * values when no plug-in matches.
 */
using Common.Interface;
using Common.Models;
using Common.Models.Function;
using Common.Models.Response;
using Common.Models.UI.Commponent;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;

namespace ZalvaTec.Manager
{
    /// <summary>
    /// 插件管理器
    /// </summary>
    public class ExtensionManager : ObservableObject
    {
        #region 单例

        private static readonly Lazy<ExtensionManager> _instance = new Lazy<ExtensionManager>(() =>
        {
            return new ExtensionManager();
        });

        #endregion

        /// <summary>
        /// Target of OnAddFunc and OnUpdateFunc, set by the latest AddFunc or EditFunc call. While
        /// it is null, those callbacks do nothing.
        /// </summary>
        private CommandCollectionModel cmodel;
        /// <summary>
        /// Target of OnAddUI and OnUpdateUI, set by the latest AddUI or EditUI call.
        /// </summary>
        private ObservableCollection<object> componentList;
        private ObservableCollection<object> extensionList = new ObservableCollection<object>();

        public ObservableCollection<object> ExtensionList
        {
            get { return extensionList; }
            set { SetProperty(ref extensionList, value); }
        }

        public static ExtensionManager Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// 加载所有dll
        /// </summary>
        public void LoadAllPlugs()
        {
            // Each call starts a new list, so instances from an earlier load are dropped from
            // ExtensionList. The setter raises a change notification for bound views.
            ExtensionList = new ObservableCollection<object>();
            // A missing folder is created, and loading ends with an empty list, since a new folder
            // has nothing to load.
            if (!Directory.Exists(Common.Helper.ExPath))
            {
                Directory.CreateDirectory(Common.Helper.ExPath);
                return;
            }
            // Subfolders are searched too, so plug-ins can sit in their own directories.
            string[] dlls = Directory.GetFiles(Common.Helper.ExPath, "*.dll", SearchOption.AllDirectories);
            foreach (var path in dlls)
            {
                // The suffix is checked again without regard to case, so only names that really
                // end in .dll are loaded.
                if (!path.ToUpper().EndsWith(".DLL")) continue;
                try
                {
                    // Any failure while loading the assembly, listing its types or building a
                    // plug-in jumps to the catch and skips the rest of that DLL. Plug-ins from it
                    // that were already added stay in the list.
                    var assembly = Assembly.LoadFrom(path);
                    var types = assembly.GetTypes();
                    foreach (var type in types)//遍历类
                    {
                        // The match uses only the interface's name, so an interface called
                        // IExtension in any namespace qualifies.
                        if (type.GetInterface("IExtension") != null)//是插件类
                        {
                            // CreateInstance needs a public parameterless constructor. Without one
                            // it throws, and the remaining types of this DLL are skipped.
                            var obj = assembly.CreateInstance(type.FullName);
                            // Each event is optional: it is looked up by name and wired only if
                            // the plug-in declares it. If a declared event's delegate type differs
                            // from the handler's, AddEventHandler throws, and the rest of the DLL
                            // is dropped.
                            EventInfo outputEvent = type.GetEvent("OnOutput");
                            if (outputEvent != null)
                            {
                                OutputEventHandler output = new OutputEventHandler(OnOutput);
                                outputEvent.AddEventHandler(obj, output);
                            }
                            EventInfo addFuncEvent = type.GetEvent("OnAddFunc");
                            if (addFuncEvent != null)
                            {
                                AddFuncHandler addfunc = new AddFuncHandler(OnAddFunc);
                                addFuncEvent.AddEventHandler(obj, addfunc);
                            }
                            EventInfo updateFuncEvent = type.GetEvent("OnUpdateFunc");
                            if (updateFuncEvent != null)
                            {
                                UpdateFuncHandler updateFunc = new UpdateFuncHandler(OnUpdateFunc);
                                updateFuncEvent.AddEventHandler(obj, updateFunc);
                            }
                            EventInfo addUIEvent = type.GetEvent("OnAddUI");
                            if (addUIEvent != null)
                            {
                                AddUIHandler addUI = new AddUIHandler(OnAddUI);
                                addUIEvent.AddEventHandler(obj, addUI);
                            }


                            EventInfo updateUIEvent = type.GetEvent("OnUpdateUI");
                            if (updateUIEvent != null)
                            {
                                UpdateUIHandler updateUI = new UpdateUIHandler(OnUpdateUI);
                                updateUIEvent.AddEventHandler(obj, updateUI);
                            }

                            EventInfo sendToSerialEvent = type.GetEvent("OnSendToSerial");
                            EventInfo sendToPadEvent = type.GetEvent("OnSendToPad");
                            if (sendToSerialEvent != null)
                            {
                                SendToSerialHandler sendToSerial = new SendToSerialHandler(OnSendToSerial);
                                sendToSerialEvent.AddEventHandler(obj, sendToSerial);
                            }
                            if (sendToPadEvent != null)
                            {
                                SendToPadHandler sendToPad = new SendToPadHandler(OnSendToPad);
                                sendToPadEvent.AddEventHandler(obj, sendToPad);
                            }
                            // Added after wiring, so the plug-in's events already reach this
                            // manager as soon as it appears in the list.
                            ExtensionList.Add(obj);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Written only to the log file, not shown in the console or counted on the
                    // error badge.
                    DebugManager.Instance.LogErrorOutput(ex.Message);//会导致重复异常输出
                }
            }
        }

        private void OnSendToPad(string fullname, string ip, string status, bool connected)
        {
            // One status record built from the plug-in's arguments is sent through both managers.
            RSwitchStatusModel rm = new RSwitchStatusModel()
            {
                FullName = fullname,
                IP = ip,
                Status = status,
                Connected = connected
            };

            //需同时调用SignalR、iz_ctrl_libary，解决手机端主动连接
            WebSocketManager.Instance.SendSwitchStatus(rm);
            ServerManager.Instance.SendSwitchStatus(rm);
        }

        /// <summary>
        /// Wraps the plug-in's request as a serial command with FType Serial and sends it as CMMD
        /// to the client at ip. The text msg is written to the console only when SendToClient
        /// returns true.
        /// </summary>
        private void OnSendToSerial(string ip, string serial, string content, bool isHex, string msg)
        {
            FunctionSerialModel fm = new FunctionSerialModel()
            {
                IP = ip,
                PortName = serial,
                Content = content,
                IsHex = isHex
            };
            fm.FType = FunctionBaseModel.FunctionType.Serial;

            if (ServerManager.Instance.SendToClient(ip, "CMMD", fm, true))
            {
                DebugManager.Instance.InfoOutput(msg);
            }

        }

        /// <summary>
        /// isError chooses ErrorOutput, which prefixes the text and counts it toward the error
        /// badge, or plain InfoOutput.
        /// </summary>
        private void OnOutput(string message, bool isError)
        {
            if (isError)
            {
                DebugManager.Instance.ErrorOutput(message);
            }
            else
            {
                DebugManager.Instance.InfoOutput(message);
            }
        }

        /// <summary>
        /// Replaces the matching function in the stored command collection and saves the project.
        /// Without an earlier AddFunc or EditFunc, the update is ignored.
        /// </summary>
        private void OnUpdateFunc(FunctionExtensionModel model)
        {
            if (cmodel != null)
            {
                CommandManager.Instance.UpdateFunctionToCommandCollectionModel(cmodel.FunctionList, model);
                ProjectManager.Instance.Save(true);
            }
        }
        /// <summary>
        /// Appends the plug-in's new function to the collection chosen by the last AddFunc or
        /// EditFunc call, then saves.
        /// </summary>
        private void OnAddFunc(FunctionExtensionModel model)
        {
            if (cmodel != null)
            {
                cmodel.FunctionList.Add(model);
                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// Applies the plug-in's change through UIManager to the list stored by the last AddUI or
        /// EditUI, then saves.
        /// </summary>
        private void OnUpdateUI(UIComponentSwitchButtonModel model)
        {
            if (componentList != null)
            {
                UIManager.Instance.UpdateComponent(model, componentList);
                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// Every plug-in whose type name equals model.FullName is called, not just the first. Each
        /// must have a single public RunFunc that accepts the model and the command collection name
        /// in that order.
        /// </summary>
        public void RunFunc(FunctionExtensionModel model, string CommandCollectionName)
        {
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != model.FullName) continue;
                type.GetMethod("RunFunc").Invoke(ex, new object[] { model, CommandCollectionName });
            }
        }
        /// <summary>
        /// args[1] carries the plug-in's full type name, so args needs at least two elements. The
        /// whole array is forwarded unchanged.
        /// </summary>
        public void RunUIFunc(string[] args)
        {
            string fullname = args[1];
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != fullname) continue;
                type.GetMethod("RunUIFunc").Invoke(ex, new object[] { args });
            }
        }

        /// <summary>
        /// Appends to the list from the last AddUI or EditUI call and saves the project. A null
        /// model is ignored.
        /// </summary>
        private void OnAddUI(UIComponentSwitchButtonModel model)
        {
            if (model != null)
            {
                componentList.Add(model);
                ProjectManager.Instance.Save(true);
            }
        }

        /// <summary>
        /// Asks a given plug-in instance directly, such as an item of ExtensionList, instead of
        /// searching by name.
        /// </summary>
        public string GetFuncName(object selObj)
        {
            return selObj.GetType().GetMethod("GetFuncName").Invoke(selObj, null).ToString();
        }

        /// <summary>
        /// Stops at the first plug-in with that full name. An unknown name returns a fixed
        /// placeholder label instead of throwing.
        /// </summary>
        public string GetFuncName(string fullname)
        {
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != fullname) continue;
                return type.GetMethod("GetFuncName").Invoke(ex, null).ToString();
            }
            return "未知插件";
        }

        /// <summary>
        /// The result is unboxed to bool, so the plug-in's ShowUIMenu must return a bool.
        /// </summary>
        public bool ShowUIMenu(object ex)
        {
            return (bool)ex.GetType().GetMethod("ShowUIMenu").Invoke(ex, null);
        }

        /// <summary>
        /// When no loaded plug-in matches model.FullName, the display value "-" is returned.
        /// </summary>
        public string GetFuncTarget(FunctionExtensionModel model)
        {
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != model.FullName) continue;
                return type.GetMethod("GetFuncTarget").Invoke(ex, new object[] { model }).ToString();
            }
            return "-";
        }

        /// <summary>
        /// Returns String.Empty when no plug-in matches, unlike the "-" returned by GetFuncTarget.
        /// </summary>
        public string GetFuncDesc(FunctionExtensionModel model)
        {
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != model.FullName) continue;
                return type.GetMethod("GetFuncDesc").Invoke(ex, new object[] { model }).ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Called on the given instance; its GetDesc must return a non-null value, since ToString
        /// is called on the result.
        /// </summary>
        public string GetDesc(object ex)
        {
            return ex.GetType().GetMethod("GetDesc").Invoke(ex, null).ToString();
        }

        /// <summary>
        /// The target list is stored before the plug-in runs, because the plug-in returns its new
        /// component through the OnAddUI event, which appends to componentList. Only the first
        /// matching plug-in is called.
        /// </summary>
        public void AddUI(string fullname, ObservableCollection<object> list)
        {
            componentList = list;
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != fullname) continue;
                type.GetMethod("AddUI").Invoke(ex, null);
                return;
            }
        }
        /// <summary>
        /// The list is stored first so OnUpdateUI can apply the plug-in's edit to it. The model is
        /// passed to the first matching plug-in.
        /// </summary>
        public void EditUI(UIComponentSwitchButtonModel model, ObservableCollection<object> list)
        {
            componentList = list;
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != model.FullName) continue;
                type.GetMethod("EditUI").Invoke(ex, new object[] { model });
                return;
            }
        }

        /// <summary>
        /// The command collection is stored first so the plug-in's OnAddFunc event adds the new
        /// function to ccm. The field keeps this value until the next AddFunc or EditFunc.
        /// </summary>
        public void AddFunc(string fullname, CommandCollectionModel ccm)
        {
            cmodel = ccm;
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != fullname) continue;
                type.GetMethod("AddFunc").Invoke(ex, null);
                return;
            }
        }
        /// <summary>
        /// As with AddFunc, ccm becomes the target for OnUpdateFunc before the plug-in's EditFunc
        /// receives the model.
        /// </summary>
        public void EditFunc(FunctionExtensionModel model, CommandCollectionModel ccm)
        {
            cmodel = ccm;
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != model.FullName) continue;
                type.GetMethod("EditFunc").Invoke(ex, new object[] { model });
                return;
            }
        }

        /// <summary>
        /// Unlike AddUI and AddFunc, every matching plug-in is called.
        /// </summary>
        public void ShowMainView(string fullname)
        {
            foreach (var ex in extensionList)
            {
                var type = ex.GetType();
                if (type.FullName != fullname) continue;
                type.GetMethod("ShowMainView").Invoke(ex, null);
            }

        }

        /// <summary>
        /// Combines the lists from each plug-in that has a GetStatus method returning
        /// List&lt;RSwitchStatusModel&gt;. Plug-ins without the method, or returning null or
        /// another type, add nothing.
        /// </summary>
        public List<RSwitchStatusModel> GetStatus()
        {
            List<RSwitchStatusModel> list = new List<RSwitchStatusModel>();
            foreach (var ex in extensionList)
            {
                var statusMethod = ex.GetType().GetMethod("GetStatus");

                if (statusMethod != null)
                {
                    if (statusMethod.Invoke(ex, null) is List<RSwitchStatusModel> statusList)
                    {
                        list.AddRange(statusList);
                    }
                }
            }
            return list;
        }
    }
}
