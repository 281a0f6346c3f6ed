/*
 * Stores the project's command sets and runs them. CheckAndRunCommand checks a set against its
 * repeat, blocking and activation rules and stops any sets it names. It then starts a thread named
 * after the set on RunCommandCollection, which walks the set's functions in order and hands each
 * runnable one through RunFunctionDelay to RunFunction. RunFunction dispatches on the function
 * type: most actions go to a client through ServerManager, UDP is sent directly, and a call to
 * another set runs inline on the same thread. The list of running threads is shared by the start,
 * stop and cleanup paths, and threads in it are matched only by Name. Function entries are untyped
 * objects, so most methods round-trip them through JSON to read base fields or the concrete model.
 */
using Common;
using Common.Models;
using Common.Models.Client;
using Common.Models.Function;
using ZalvaTec.Models;
using ZalvaTec.Models.Command;
using ZalvaTec.Models.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace ZalvaTec.Manager
{
    /// <summary>
    /// 指令管理器
    /// </summary>
    public class CommandManager : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        /// <summary>
        /// 用于保存正在执行的指令集线程
        /// </summary>
        private readonly List<Thread> CommandCollectionThreadList = new List<Thread>();

        /// <summary>
        /// 指令执行方式
        /// </summary>
        public enum CommandRunType
        {
            /// <summary>
            /// Only AutoRun and TimeRun get their own label in CheckAndRunCommand's messages. Run
            /// and VideoRun both fall to the default label and are otherwise treated the same
            /// there.
            /// </summary>
            Run = 0,
            AutoRun = 1,
            TimeRun = 2,
            VideoRun = 3,
        }

        #region 单例模式
        /// <summary>
        /// 实例化CommandManager
        /// </summary>
        private static readonly Lazy<CommandManager> _instance = new Lazy<CommandManager>(() => new CommandManager());
        /// <summary>
        /// 返回CommandManager的实例
        /// </summary>
        public static CommandManager Instance => _instance.Value;
        #endregion

        #region 指令集
        /// <summary>
        /// 执行指令
        /// </summary>
        /// <param name="runCmd"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public ResponseModel CheckAndRunCommand(RunCommandModel runCmd, CommandRunType type)
        {
            //清除闲置的指令线程
            ClearIdleCommandTread();
            //判断指令是否存在
            CommandCollectionModel cm = runCmd.CommandCollectionModel;

            // The null-conditional keeps this from throwing when no set was supplied. That case is
            // reported later by the else branch, with an unknown-command code.
            string commandName = cm?.CommandName;
            ResponseModel res = new ResponseModel();
            string typeString;
            // typeString is used as the bracketed prefix of every message this method builds,
            // including the Base64 response content on success.
            switch (type)
            {
                case CommandRunType.AutoRun:
                    typeString = "自动执行指令";
                    break;
                case CommandRunType.TimeRun:
                    typeString = "定时执行指令";
                    break;
                default:
                    typeString = "执行指令";
                    break;
            }
            // Checks run in this order: repeat, blocking sets, stopping other sets, activation. A
            // refusal at any step returns before the thread is created, so IsRunning is left
            // untouched.
            if (cm is not null)
            {
                //若指令不允许重复执行，判断指令是否已在执行
                if (!cm.Repeat)
                {
                    // Threads are matched by Name, which is set to the command name when the
                    // thread is created. A live thread with the same name refuses the new run. Two
                    // different sets sharing one name would therefore block each other.
                    for (int i = 0; i < CommandCollectionThreadList.Count; i++)
                    {
                        Thread ct = CommandCollectionThreadList[i];
                        if (ct.Name == commandName)
                        {
                            if (ct.IsAlive)
                            {
                                //指令存在
                                string errMsg = "【" + typeString + "】指令名：<" + commandName + "> 执行失败，因为不允许重复执行";
                                // The failure text is written to the debug output only when the
                                // set has IsOutput set. It is still returned in the response
                                // either way.
                                if (cm.IsOutput)
                                {
                                    DebugManager.Instance.FunctionErrorOutput(errMsg);
                                }
                                res.ResponseCode = ResponseModel.Code.CanNotRepeatRun;
                                res.ResponseContent = Helper.ToBase64(errMsg);
                                return res;
                            }
                        }
                    }
                }

                //若存在执行前需要停止的指令，并且正在执行，则不执行
                if (cm.RunningCommandList is not null && cm.RunningCommandList.Count > 0)
                {
                    // Any name in RunningCommandList that matches a thread in the list refuses the
                    // run. No IsAlive test is made here; finished threads were dropped by
                    // ClearIdleCommandTread at the top of the method. Unlike the repeat case, this
                    // message is always written to the debug output.
                    foreach (string rcname in cm.RunningCommandList)
                    {
                        for (int i = 0; i < CommandCollectionThreadList.Count; i++)
                        {
                            if (CommandCollectionThreadList[i].Name == rcname)
                            {
                                //执行前需要停止的指令，正在执行，则不执行
                                string errMsg = "【" + typeString + "】指令名：<" + commandName + "> 执行失败，因为<" + rcname + ">正在执行中";
                                // This message is output without looking at cm.IsOutput. So a set
                                // with output turned off still logs being blocked by another set.
                                DebugManager.Instance.FunctionErrorOutput(errMsg);
                                res.ResponseCode = ResponseModel.Code.CanNotRunNeedFinish;
                                res.ResponseContent = Helper.ToBase64(errMsg);
                                return res;
                            }
                        }
                    }
                }


                //若指令集允许停止全部指令
                if (cm.StopAllCommand)
                {
                    // StopAllCommand aborts every registered thread before the activation check
                    // below. Other sets are therefore stopped even when this set is then refused
                    // for activation.
                    StopAllCommand(true);
                }
                //若指令集仅停止部分指令
                else if (cm.StopCommandList.Count > 0)// 执行前需要停止的指令
                {
                    // Each listed name may match several threads when the named set allows
                    // repeats. Every matching thread is aborted, not only the first.
                    foreach (string rcname in cm.StopCommandList)
                    {
                        // After Remove, the index is stepped back, so the element that shifts
                        // into slot i is checked too: a repeatable set may run in several threads.
                        for (int i = 0; i < CommandCollectionThreadList.Count; i++)
                        {
                            Thread ct = CommandCollectionThreadList[i];
                            if (ct.Name == rcname)
                            {
                                DebugManager.Instance.FunctionInfoOutput("【<" + commandName + ">执行前需要停止的指令】<" + rcname + ">");
                                //执行前需要停止的指令
                                ct.Abort();
                                // Every set with this name in any group has IsRunning cleared,
                                // because the helper matches by name rather than by instance.
                                IsRunCommandCollectionModelWithName(ct.Name, false);
                                CommandCollectionThreadList.Remove(ct);
                                i--;
                            }
                        }
                    }
                }

                //判断软件是否已激活
                if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.NotActive)
                {
                    string errMsg = "执行失败：请先激活软件";
                    DebugManager.Instance.ErrorOutput(errMsg);
                    res.ResponseCode = ResponseModel.Code.CanNotRunNeedActived;
                    res.ResponseContent = Helper.ToBase64(errMsg);
                    return res;
                }
                // IsRunning is set before the thread starts. It is cleared again by the stop
                // paths, or at the end of RunCommandCollection when the model is flagged
                // IsRunCommandCollection.
                cm.IsRunning = true;
                //执行指令集
                if (cm.IsOutput)
                {
                    string info = "【" + typeString + "】指令名：<" + commandName + "> ";
                    DebugManager.Instance.CommandCollectionOutput(info);
                }


                // The thread's Name is the only link between a running thread and its set. The
                // repeat check, the blocking check, StopCommandList and StopAllCommand all rely on
                // it.
                Thread t = new Thread(new ParameterizedThreadStart(RunCommandCollection))
                {
                    Name = commandName
                };
                // The thread is registered before Start. A repeat or stop check made while it is
                // starting already sees it.
                CommandCollectionThreadList.Add(t);


                //开启新线程执行指令集
                t.Start(runCmd);
            }
            else
            {
                string errMsg = "执行指令失败：未知指令";
                res.ResponseCode = ResponseModel.Code.Unkown;
                res.ResponseContent = Helper.ToBase64(errMsg);
                DebugManager.Instance.ErrorOutput(errMsg);
                return res;
            }

            // Success only means the thread was started, not that any function ran. The content is
            // the label, then the set name after an opening angle bracket.
            res.ResponseCode = ResponseModel.Code.Success;
            res.ResponseContent = Helper.ToBase64("【" + typeString + "】指令名：<" + commandName);
            return res;
        }

        /// <summary>
        /// 执行指令集
        /// </summary>
        /// <param name="obj"></param>
        private void RunCommandCollection(object obj)
        {
            // Runs either as the body of a set's own thread, or inline on the caller's thread when
            // RunFunction handles a RunCommandCollection function.
            RunCommandModel rcm = (RunCommandModel)obj;

            CommandCollectionModel cm = rcm.CommandCollectionModel;
            // The do-while makes at least one pass. While RunLoop is true the list repeats until
            // the thread is aborted or the flag is cleared. The flag is read only after a full
            // pass, so clearing it lets the current pass finish.
            do
            {
                foreach (var fobj in cm.FunctionList)
                {
                    // Each entry is serialized and read back as FunctionBaseModel only to reach
                    // its CanRun flag. Entries with CanRun false are skipped, and the rest keep
                    // their list order.
                    string fj = JsonConvert.SerializeObject(fobj);
                    if (JsonConvert.DeserializeObject<FunctionBaseModel>(fj).CanRun)
                    {
                        // Each function is tagged with the set's CommandName, which RunFunction
                        // puts in angle brackets in its messages. The output flag comes from the
                        // RunCommandModel, not from the set.
                        RunFunctionModel rfm = new RunFunctionModel(fobj, false, rcm.IsOutput, cm.CommandName);
                        // Functions run one after another on this thread, each sleeping its own
                        // delay first, so the delays add up. For example, three functions with
                        // Delay 0.5 take at least 1.5 seconds before the third one runs.
                        RunFunctionDelay(rfm);
                    }
                }
            } while (cm.RunLoop);

            //是指令集
            if (rcm.IsRunCommandCollection)
            {
                Console.WriteLine(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>");
                Console.WriteLine("指令集执行完毕");
                rcm.CommandCollectionModel.IsRunning = false;
            }

            //清除空闲TcpClient
            ServerManager.Instance.ClearIdelTcpClient();
        }

        /// <summary>
        /// 清除闲置的指令线程
        /// </summary>
        private void ClearIdleCommandTread()
        {
            // The loop runs from the end so that removing an entry does not shift entries still to
            // be visited.
            for (int i = CommandCollectionThreadList.Count - 1; i >= 0; i--)
            {
                Thread t = CommandCollectionThreadList[i];
                if (!t.IsAlive)
                {
                    CommandCollectionThreadList.Remove(t);
                }
            }
        }

        /// <summary>
        /// 终止全部指令
        /// </summary>
        public void StopAllCommand(bool isOutput)
        {
            // Every registered thread is aborted, including the one making the call when
            // RunFunction triggers this from inside a running set; that one is aborted last, once
            // the others are stopped and delisted, since its abort ends the call.
            Thread self = null;
            // The loop runs from the end so removals leave the remaining indexes valid. Each
            // thread has its set's IsRunning flag cleared by name and is removed from the list,
            // whether or not it is the calling thread.
            for (int i = CommandCollectionThreadList.Count - 1; i >= 0; i--)
            {
                Thread t = CommandCollectionThreadList[i];
                if (t == Thread.CurrentThread) self = t; else t.Abort();
                IsRunCommandCollectionModelWithName(t.Name, false);
                CommandCollectionThreadList.Remove(t);
            }

            if (isOutput)
            {
                // Only the notice depends on isOutput. RunFunction passes false, so stops it
                // triggers are not announced here.
                DebugManager.Instance.InfoOutput("【停止全部指令】");
            }
            // When the caller is not a registered thread, self is null and the method returns
            // normally. When it is registered, aborting itself ends the call here.
            self?.Abort();
        }

        /// <summary>
        /// 开机自动启动指令的执行
        /// </summary>
        public void AutoRun()
        {
            // Every group is scanned, and each set marked IsAutoRun goes through the full
            // CheckAndRunCommand checks. The returned responses are discarded, so a refused set
            // shows up only in the debug output.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cmd in g.CommandList)
                {
                    if (cmd.IsAutoRun)
                    {
                        // The output flag comes from the set's own IsOutput, and the run is
                        // labelled AutoRun in messages.
                        RunCommandModel rcm = new RunCommandModel(cmd, false, cmd.IsOutput, true);
                        CheckAndRunCommand(rcm, CommandRunType.AutoRun);
                    }
                }
            }
        }
        #endregion

        #region 快捷指令
        /// <summary>
        /// 快捷指令-运行隐藏的窗口
        /// </summary>
        /// <param name="ip"></param>
        public void RunHideWnd(string ip)
        {
            // Each quick command builds a single function and runs it synchronously on the
            // caller's thread. The command name is empty, so RunFunction puts no name in its
            // messages. The server and activation checks in RunFunction still apply.
            FunctionClientModel fm = new FunctionClientModel(ip, FunctionBaseModel.FunctionType.ShowHideWnd);
            RunFunctionModel rfm = new RunFunctionModel(fm, false, true, "");
            RunFunction(rfm);
        }

        /// <summary>
        /// 快捷指令-重启
        /// </summary>
        /// <param name="ip"></param>
        public void RunFReboot(string ip)
        {
            // Sends a Reboot function with output on. The single-client path logs only when
            // SendToClient reports success.
            FunctionClientModel fm = new FunctionClientModel(ip, FunctionBaseModel.FunctionType.Reboot);
            RunFunctionModel rfm = new RunFunctionModel(fm, false, true, "");
            RunFunction(rfm);
        }

        /// <summary>
        /// 快捷指令-关机
        /// </summary>
        /// <param name="ip"></param>
        public void RunFShutdown(string ip)
        {
            // Same path as the reboot command but with Shutdown, which for one client is sent to
            // that IP only.
            FunctionClientModel fm = new FunctionClientModel(ip, FunctionBaseModel.FunctionType.Shutdown);
            RunFunctionModel rfm = new RunFunctionModel(fm, false, true, "");
            RunFunction(rfm);
        }


        /// <summary>
        /// 快捷指令-音量设置
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="volume"></param>
        /// <param name="output"></param>
        public void RunFVolume(string ip, uint volume, bool output)
        {
            // The volume is sent with type Set, so it replaces the client's level rather than
            // stepping it. The output flag is passed through.
            FunctionVolumeModel fm = new FunctionVolumeModel(ip, FunctionVolumeModel.VolumeType.Set, volume);
            RunFunctionModel rfm = new RunFunctionModel(fm, false, output, "");
            this.RunFunction(rfm);
        }

        /// <summary>
        /// 快捷指令-隐藏任务栏
        /// </summary>
        /// <param name="ip"></param>
        public void RunFTaskbarMenu(string ip)
        {
            // Builds a system-control function in ShowHideWnd mode with output off. RunFunction's
            // SystemControl branch still logs its success line, because that line does not check
            // the output flag.
            FunctionSystemModel fm = new FunctionSystemModel(ip, FunctionSystemModel.SystemMode.ShowHideWnd);
            RunFunctionModel rfm = new RunFunctionModel(fm, true, false, "");
            RunFunction(rfm);
        }
        #endregion

        #region 指令

        /// <summary>
        /// 获取功能名称
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetFunctionName(object obj)
        {
            // Reads only the type through a JSON round trip. A null obj serializes to null and
            // deserializes to null, which gives the error text below.
            string objString = JsonConvert.SerializeObject(obj);
            FunctionBaseModel fmdl = JsonConvert.DeserializeObject<FunctionBaseModel>(objString);
            if (fmdl is null)
            {
                return "GetFunctionName Error";
            }
            switch (fmdl.FType)
            {
                case FunctionBaseModel.FunctionType.Udp:
                    return "UDP";
                case FunctionBaseModel.FunctionType.Serial:
                    return "串口";
                case FunctionBaseModel.FunctionType.WakeUp:
                    return "唤醒";
                case FunctionBaseModel.FunctionType.Shutdown:
                    return "关机";
                case FunctionBaseModel.FunctionType.Reboot:
                    return "重启";
                case FunctionBaseModel.FunctionType.RunCommandCollection:
                    return "调用指令";
                case FunctionBaseModel.FunctionType.VolumeSetting:
                    return "音量控制";
                case FunctionBaseModel.FunctionType.RunExternalApp:
                    return "控制程序";
                case FunctionBaseModel.FunctionType.Tcp:
                    return "TCP";
                case FunctionBaseModel.FunctionType.SystemControl:
                    return "系统控制";
                case FunctionBaseModel.FunctionType.AudioControl:
                    return "音频控制";
                case FunctionBaseModel.FunctionType.VideoControl:
                    return "视频控制";
                case FunctionBaseModel.FunctionType.BrowserControl:
                    return "浏览器控制";
                case FunctionBaseModel.FunctionType.PDFControl:
                    return "PDF控制";
                case FunctionBaseModel.FunctionType.PPTControl:
                    return "PPT控制";
                // Extension functions are read again as FunctionExtensionModel so ExtensionManager
                // can name them by FullName.
                case FunctionBaseModel.FunctionType.ExtensionFunction:
                    {
                        FunctionExtensionModel fm = JsonConvert.DeserializeObject<FunctionExtensionModel>(objString);
                        return ExtensionManager.Instance.GetFuncName(fm.FullName);
                    }
                // Types without a case here, such as ShowHideWnd, get the unknown-function label.
                default:
                    return "未知功能";
            }

        }

        /// <summary>
        /// objec转换功能Model
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public object ObjectToFunctionModel(object obj)
        {
            // Turns an untyped entry, for example a JObject, into its concrete model by reading
            // FType first and then deserializing the same JSON again as the matching type.
            string objString = JsonConvert.SerializeObject(obj);
            FunctionBaseModel fm = JsonConvert.DeserializeObject<FunctionBaseModel>(objString);
            object tmpO = null;
            switch (fm.FType)
            {
                case FunctionBaseModel.FunctionType.AudioControl:
                    tmpO = JsonConvert.DeserializeObject<FunctionAudioModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.PDFControl:
                    tmpO = JsonConvert.DeserializeObject<FunctionPDFModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.PPTControl:
                    tmpO = JsonConvert.DeserializeObject<FunctionPPTModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.RunExternalApp:
                    tmpO = JsonConvert.DeserializeObject<FunctionProcessModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.Shutdown:
                case FunctionBaseModel.FunctionType.Reboot:
                case FunctionBaseModel.FunctionType.WakeUp:
                    tmpO = JsonConvert.DeserializeObject<FunctionClientModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.RunCommandCollection:
                    tmpO = JsonConvert.DeserializeObject<FunctionRunCommandCollectionModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.Serial:
                    tmpO = JsonConvert.DeserializeObject<FunctionSerialModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.SystemControl:
                    tmpO = JsonConvert.DeserializeObject<FunctionSystemModel>(objString);
                    break;
                // UDP and TCP share FunctionUdpModel, which carries IP, port, hex flag and content
                // for both.
                case FunctionBaseModel.FunctionType.Udp:
                case FunctionBaseModel.FunctionType.Tcp:
                    tmpO = JsonConvert.DeserializeObject<FunctionUdpModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.VideoControl:
                    tmpO = JsonConvert.DeserializeObject<FunctionVideoModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.VolumeSetting:
                    tmpO = JsonConvert.DeserializeObject<FunctionVolumeModel>(objString);
                    break;
                case FunctionBaseModel.FunctionType.BrowserControl:
                    tmpO = JsonConvert.DeserializeObject<FunctionWebModel>(objString);
                    break;
            }
            // Types without a case, including ExtensionFunction and ShowHideWnd, leave tmpO null,
            // so callers must be ready for a null result.
            return tmpO;
        }

        /// <summary>
        /// 获取功能说明
        /// </summary>
        /// <param name="fmd"></param>
        /// <param name="IsShowInDatagrid"></param>
        /// <returns></returns>
        public string GetCommandDesc(object fmd, bool IsShowInDatagrid)
        {
            // A null function gives a null description. Otherwise there are two forms: the grid
            // form is usually just the action text, and the full form puts a target title in front
            // of it.
            if (fmd is null)
            {
                return null;
            }
            string fmdString = JsonConvert.SerializeObject(fmd);
            FunctionBaseModel fmdl = JsonConvert.DeserializeObject<FunctionBaseModel>(fmdString);
            string titleStr = "";
            string desStr = "";
            switch (fmdl.FType)
            {
                #region 音量控制
                case FunctionBaseModel.FunctionType.VolumeSetting://音量控制
                    FunctionVolumeModel vmdl = JsonConvert.DeserializeObject<FunctionVolumeModel>(fmdString);
                    ClientModel vcm = null;
                    int vindex;
                    // Looks the target up among client-type entries. When it is found, its memo is
                    // shown in full-width parentheses after the IP. When it is not found, the bare
                    // IP is shown.
                    ClientManager.Instance.SearchClientModelInClientList(vmdl.IP, ClientModel.ClientType.Client, out vcm, out vindex);
                    string vmemo = "";
                    if (vcm is not null)
                    {
                        string tmpmemo = Helper.HasMemo(vcm.Memo);
                        vmemo = "（" + tmpmemo + "）";
                    }
                    titleStr = vmdl.IP + vmemo;
                    // Mute shows no value. Every other type appends the value, so Set with Value
                    // 30 reads as the set-volume label, a colon and 30.
                    if (vmdl.Type == FunctionVolumeModel.VolumeType.Mute)
                    {
                        desStr = GetVolumeType(vmdl.Type);
                    }
                    else
                    {
                        desStr = GetVolumeType(vmdl.Type) + "：" + vmdl.Value;
                    }
                    break;
                #endregion

                #region 开机、关机、重启
                case FunctionBaseModel.FunctionType.WakeUp://开机
                case FunctionBaseModel.FunctionType.Shutdown:
                case FunctionBaseModel.FunctionType.Reboot:
                    FunctionClientModel cmdl = JsonConvert.DeserializeObject<FunctionClientModel>(fmdString);
                    // In the grid only a single-client WakeUp shows anything, its MAC address.
                    // All-clients and shutdown or reboot entries show an empty cell.
                    if (IsShowInDatagrid)
                    {
                        if (cmdl.FType == FunctionBaseModel.FunctionType.WakeUp)
                        {
                            if (!cmdl.IsAllClient)
                            {
                                return cmdl.MacAddress;
                            }
                        }
                        return "";

                    }
                    else
                    {
                        string title = "";
                        // The full form gives the all-hosts label, or the target IP followed by
                        // the client's memo in parentheses when the client is known.
                        if (cmdl.IsAllClient)
                        {
                            title = "所有主机";
                        }
                        else
                        {
                            ClientModel cm;
                            //不允许将服务端添加到功能的target中
                            ClientManager.Instance.SearchClientModelInClientList(cmdl.IP, ClientModel.ClientType.Client, out cm, out int index);
                            if (cm is not null)
                            {
                                string tmpmemo = Helper.HasMemo(cm.Memo);
                                title = "（" + tmpmemo + "）";
                            }
                            title = cmdl.IP + title;
                        }
                        return title;
                    }
                #endregion

                #region 串口
                case FunctionBaseModel.FunctionType.Serial:
                    FunctionSerialModel scmdl = JsonConvert.DeserializeObject<FunctionSerialModel>(fmdString);
                    // Serial titles use the bare IP with no memo lookup. The description is port
                    // name, hex or text mode, and content.
                    titleStr = scmdl.IP;
                    string ss = scmdl.IsHex ? " 16进制 | " : " 字符 | ";
                    desStr = scmdl.PortName + ss + scmdl.Content;
                    break;
                #endregion

                #region 调用指令
                case FunctionBaseModel.FunctionType.RunCommandCollection:
                    FunctionRunCommandCollectionModel cmclmdl = JsonConvert.DeserializeObject<FunctionRunCommandCollectionModel>(fmdString);
                    // The set is looked up by UUID only to decide which suffix to use. The name
                    // shown is the one stored in the function itself, and both display forms
                    // return the same text.
                    if (SearchCommandModelWithUUID(cmclmdl.CommandUUID) is not null)
                    {
                        return "指令名<" + cmclmdl.CommandName + ">";
                    }
                    else
                    {
                        return "指令名<" + cmclmdl.CommandName + ">不存在";
                    }
                #endregion

                #region 控制程序
                case FunctionBaseModel.FunctionType.RunExternalApp:
                    FunctionProcessModel pfmdl = JsonConvert.DeserializeObject<FunctionProcessModel>(fmdString);
                    ClientModel pcmdl;
                    ClientManager.Instance.SearchClientModelInClientList(pfmdl.IP, ClientModel.ClientType.Client, out pcmdl, out int pc_index);
                    // The title is filled only when the client is found, as client IP, colon,
                    // memo, and a separator. An unknown client leaves it empty.
                    if (pcmdl is not null)
                    {
                        string tmpmemo = Helper.HasMemo(pcmdl.Memo);
                        titleStr = "（" + tmpmemo + "）";
                        titleStr = pcmdl.IP + ":" + titleStr + " | ";
                    }
                    // Only CloseKeyword adds the keyword in parentheses. ExePath holds bytes and
                    // is decoded as UTF-8 for display.
                    if (pfmdl.Control == FunctionProcessModel.ProcessType.CloseKeyword)
                    {
                        desStr = FunctionProcessModel.GetProcessString(pfmdl.Control) + "(" + pfmdl.KeyName + ") | 程序路径：" + Encoding.UTF8.GetString(pfmdl.ExePath);
                    }
                    else
                    {
                        desStr = FunctionProcessModel.GetProcessString(pfmdl.Control) + " | 程序路径：" + Encoding.UTF8.GetString(pfmdl.ExePath);
                    }
                    break;
                #endregion

                #region UDP/TCP
                case FunctionBaseModel.FunctionType.Udp://UDP
                case FunctionBaseModel.FunctionType.Tcp://TCP
                    FunctionUdpModel udpmdl = JsonConvert.DeserializeObject<FunctionUdpModel>(fmdString);
                    ClientModel ucmdl;
                    ClientManager.Instance.SearchClientModelInClientList(udpmdl.IP, ClientModel.ClientType.Client, out ucmdl, out int uc_index);
                    string umemo = "";
                    if (ucmdl is not null)
                    {
                        string tmpmemo = Helper.HasMemo(ucmdl.Memo);
                        umemo = "（" + tmpmemo + "）";
                    }
                    // The title joins IP and port with a colon, adds the memo if known, and ends
                    // with a separator. The description repeats the port and adds the mode and
                    // content.
                    titleStr = udpmdl.IP + ":" + udpmdl.Port + umemo + " | ";
                    desStr = string.Format("端口：{0} | {1} | {2}", udpmdl.Port, udpmdl.IsHex ? "16进制" : "文本", udpmdl.Content);
                    break;
                #endregion

                #region 系统控制
                case FunctionBaseModel.FunctionType.SystemControl:
                    FunctionSystemModel sysmdl = JsonConvert.DeserializeObject<FunctionSystemModel>(fmdString);
                    // System control entries show only the target IP, in both display forms.
                    return sysmdl.IP;
                #endregion

                #region 音频控制
                case FunctionBaseModel.FunctionType.AudioControl://音频控制
                    FunctionAudioModel amdl = JsonConvert.DeserializeObject<FunctionAudioModel>(fmdString);
                    ClientModel aCmdl;
                    ClientManager.Instance.SearchClientModelInClientList(amdl.IP, ClientModel.ClientType.Client, out aCmdl, out int a_index);
                    if (aCmdl is not null)
                    {
                        string tmpmemo = Helper.HasMemo(aCmdl.Memo);
                        titleStr = "（" + tmpmemo + "）";
                    }
                    titleStr = amdl.IP + titleStr;
                    // FilePath is stored Base64-encoded and decoded before use. It is checked
                    // under the resources folder of the application's data path, and a missing
                    // file replaces the name with the file-missing text.
                    string audioPath = Helper.FromBase64(amdl.FilePath);
                    if (!System.IO.File.Exists(Helper.AppDataPath("ZalvaTec") + "\\www\\resources\\" + audioPath))
                    {
                        desStr = "文件不存在";
                    }
                    else
                    {
                        desStr = audioPath;
                    }
                    // A control prefix is added only for Play, Loop and Stop. Any other value
                    // leaves the bare path or the missing-file text.
                    switch (amdl.Control)
                    {
                        case FunctionAudioModel.ControlType.Play:
                            desStr = "播放：" + desStr;
                            break;
                        case FunctionAudioModel.ControlType.Loop:
                            desStr = "循环播放：" + desStr;
                            break;
                        case FunctionAudioModel.ControlType.Stop:
                            desStr = "停止：" + desStr;
                            break;
                    }
                    break;
                #endregion

                #region 视频控制
                case FunctionBaseModel.FunctionType.VideoControl:
                    FunctionVideoModel vfm = JsonConvert.DeserializeObject<FunctionVideoModel>(fmdString);
                    ClientModel varCmdl;
                    ClientManager.Instance.SearchClientModelInClientList(vfm.IP, ClientModel.ClientType.Client, out varCmdl, out int var_index);
                    string varMemo = "";
                    if (varCmdl is not null)
                    {
                        string tmpmemo = Helper.HasMemo(varCmdl.Memo);
                        varMemo = "（" + tmpmemo + "）";
                    }
                    titleStr = vfm.IP + varMemo;
                    // Every video description starts with the player id. Each control mode then
                    // appends its own segment after a separator.
                    desStr = "ID=" + vfm.PlayerId;
                    switch (vfm.VideoControlMode)
                    {
                        case FunctionVideoModel.ControlMode.VideoPlay:
                            ClientVideoModel videoModel;
                            ClientVideoGroupModel groupModel;
                            string videoPath;
                            // Looks up the video by UUID across the video groups. A missing video
                            // shows the file-missing text instead of its decoded file name.
                            VideoManager.Instance.SearchVideoModelUUID(vfm.VideoPlay.VideoUUID, out groupModel, out videoModel);
                            videoPath = videoModel is not null ? Encoding.UTF8.GetString(videoModel.FileName) : "文件不存在";
                            // The player is looked up by PlayerId and stored on this deserialized
                            // copy only, so the saved function is not changed. A found player adds
                            // its X, Y, width and height.
                            vfm.VideoPlayer = VideoManager.Instance.SearchVideoPlayerModelWithId(vfm.PlayerId);
                            if (vfm.VideoPlayer is null)
                            {
                                desStr = desStr + " | 播放器不存在";
                            }
                            else
                            {
                                desStr = string.Format("{0} | {1},{2},{3},{4}", desStr, vfm.VideoPlayer.X, vfm.VideoPlayer.Y, vfm.VideoPlayer.Width, vfm.VideoPlayer.Height);
                            }
                            desStr = desStr + " | 播放：" + videoPath;
                            // The play mode label from GetVideoPlayMode is appended in
                            // parentheses. For example, a found player and file might read: player
                            // id, the four window numbers, then the play label with the file name
                            // and the single-loop label.
                            desStr = desStr + "（" + GetVideoPlayMode(vfm.VideoPlay) + "）";
                            break;
                        case FunctionVideoModel.ControlMode.VideoPause:
                            desStr = desStr + " | 暂停/继续播放";
                            break;
                        case FunctionVideoModel.ControlMode.VideoStop:
                            desStr = desStr + " | 停止 ";
                            break;
                        case FunctionVideoModel.ControlMode.FBPlay:
                            desStr = desStr + " | 快进（" + vfm.FBDuration + "秒）";
                            break;
                        case FunctionVideoModel.ControlMode.RFPlay:
                            desStr = desStr + " | 快退（" + vfm.FBDuration + "秒）";
                            break;
                        case FunctionVideoModel.ControlMode.VideoClose:
                            desStr = desStr + " | 关闭";
                            break;
                        case FunctionVideoModel.ControlMode.VideoPrev:
                            desStr = desStr + " | Prev";
                            break;
                        case FunctionVideoModel.ControlMode.VideoNext:
                            desStr = desStr + " | Next";
                            break;
                    }
                    break;
                #endregion

                #region 浏览器控制
                case FunctionBaseModel.FunctionType.BrowserControl://网页控制
                    FunctionWebModel wfm = JsonConvert.DeserializeObject<FunctionWebModel>(fmdString);
                    ClientModel wCmdl;
                    ClientManager.Instance.SearchClientModelInClientList(wfm.IP, ClientModel.ClientType.Client, out wCmdl, out int w_index);
                    if (wCmdl is not null)
                    {
                        string tmpmemo = Helper.HasMemo(wCmdl.Memo);
                        titleStr = "（" + tmpmemo + "）";
                    }
                    titleStr = wfm.IP + titleStr;
                    // Close shows only the close label. Any other control opens the URL with the
                    // window's X, Y, width and height, plus a topmost marker when TopMost is set.
                    if (wfm.Control == FunctionWebModel.ControlType.Close)
                    {
                        desStr = "关闭";
                    }
                    else
                    {
                        desStr = string.Format("打开：{0}（{1},{2},{3},{4}{5}）", wfm.Url, wfm.WebBrowser.X, wfm.WebBrowser.Y, wfm.WebBrowser.Width, wfm.WebBrowser.Height, wfm.WebBrowser.TopMost ? " 置顶" : "");
                    }
                    break;

                #endregion

                #region pdf
                case FunctionBaseModel.FunctionType.PDFControl://PDF控制
                    FunctionPDFModel pdfmdl = JsonConvert.DeserializeObject<FunctionPDFModel>(fmdString);
                    ClientModel pdfctm;
                    ClientManager.Instance.SearchClientModelInClientList(pdfmdl.IP, ClientModel.ClientType.Client, out pdfctm, out int pdfc_index);
                    if (pdfctm is not null)
                    {
                        string tmpmemo = Helper.HasMemo(pdfctm.Memo);
                        titleStr = "（" + tmpmemo + "）";
                    }
                    titleStr = pdfmdl.IP + titleStr;
                    // Next, Prev, Share and Stop each map to a fixed label. Every other control
                    // value falls to the final branch, which describes opening the Base64-decoded
                    // file with the viewer's window.
                    if (pdfmdl.Control == FunctionPDFModel.ControlType.Next)
                    {
                        desStr = "下一页";
                    }
                    else if (pdfmdl.Control == FunctionPDFModel.ControlType.Prev)
                    {
                        desStr = "上一页";
                    }
                    else if (pdfmdl.Control == FunctionPDFModel.ControlType.Share)
                    {
                        desStr = "首页";
                    }
                    else if (pdfmdl.Control == FunctionPDFModel.ControlType.Stop)
                    {
                        desStr = "末页";
                    }
                    else
                    {
                        string pdfpath = Helper.FromBase64(pdfmdl.FilePath);
                        string filePath = Helper.AppDataPath("ZalvaTec") + "\\www\\resources\\" + pdfpath;
                        if (!System.IO.File.Exists(filePath))
                        {
                            pdfpath = "文件不存在";
                        }
                        desStr = "打开：" + pdfpath;
                        desStr = desStr + string.Format("（{0},{1},{2},{3}{4}）", pdfmdl.PDFViewer.X, pdfmdl.PDFViewer.Y, pdfmdl.PDFViewer.Width, pdfmdl.PDFViewer.Height, pdfmdl.PDFViewer.TopMost ? " 置顶" : "");
                    }
                    break;
                #endregion

                #region ppt进程
                case FunctionBaseModel.FunctionType.PPTControl:
                    FunctionPPTModel pptmdl = JsonConvert.DeserializeObject<FunctionPPTModel>(fmdString);
                    ClientModel pptcmdl;
                    ClientManager.Instance.SearchClientModelInClientList(pptmdl.IP, ClientModel.ClientType.Client, out pptcmdl, out int pptc_index);
                    if (pptcmdl is not null)
                    {
                        string tmpmemo = Helper.HasMemo(pptcmdl.Memo);
                        titleStr = "（" + tmpmemo + "）";
                    }
                    titleStr = pptmdl.IP + titleStr + " | ";
                    // PPT titles end with a separator. Only Open checks the file and shows the
                    // viewer window; the other controls map to fixed labels, and an unlisted value
                    // leaves the description empty.
                    switch (pptmdl.Control)
                    {
                        case FunctionPPTModel.ControlType.Next:
                            desStr = "下一页";
                            break;
                        case FunctionPPTModel.ControlType.Prev:
                            desStr = "上一页";
                            break;
                        case FunctionPPTModel.ControlType.Open:
                            string pptpath = Helper.FromBase64(pptmdl.FilePath);
                            string filePath = Helper.AppDataPath("ZalvaTec") + "\\www\\resources\\" + pptpath;
                            if (!System.IO.File.Exists(filePath))
                            {
                                pptpath = "文件不存在";
                            }
                            desStr = "打开：" + pptpath;
                            desStr = desStr + string.Format("（{0},{1},{2},{3}{4}）", pptmdl.PPTViewer.X, pptmdl.PPTViewer.Y, pptmdl.PPTViewer.Width, pptmdl.PPTViewer.Height, pptmdl.PPTViewer.TopMost ? " 置顶" : "");
                            break;
                        case FunctionPPTModel.ControlType.Top:
                            desStr = "前置";
                            break;
                        case FunctionPPTModel.ControlType.Start:
                            desStr = "首页";
                            break;
                        case FunctionPPTModel.ControlType.End:
                            desStr = "末页";
                            break;
                        case FunctionPPTModel.ControlType.Close:
                            desStr = "关闭";
                            break;
                    }
                    break;
                #endregion

                #region 扩展功能
                case FunctionBaseModel.FunctionType.ExtensionFunction:
                    FunctionExtensionModel extensionModel = JsonConvert.DeserializeObject<FunctionExtensionModel>(fmdString);
                    // Extensions get their description from ExtensionManager. The title stays
                    // empty, so both display forms return the same text.
                    desStr = ExtensionManager.Instance.GetFuncDesc(extensionModel);
                    break;
                #endregion

                default:
                    // Types without a case, such as ShowHideWnd, return this text in both forms.
                    return "None";
            }

            // The grid form drops the title. The full form concatenates title and description with
            // no added separator, because titles that need one already end with it.
            if (IsShowInDatagrid)
            {
                return desStr;
            }
            else
            {
                return titleStr + desStr;
            }
        }

        #endregion

        #region 指令集
        /// <summary>
        /// 查找指令  Command.ObservableCollection
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public CommandCollectionModel SearchCommandModelWithName(string name)
        {
            // Groups and their sets are scanned in list order and the first name match wins. Any
            // later set with the same name cannot be reached through this method.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.CommandName == name)
                    {
                        return cm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 查找指名名称是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool SearchCommandName(string name)
        {
            // Only reports whether any set in any group has exactly this name. The comparison is
            // ordinal and case-sensitive.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.CommandName == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 查找指令UUID
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public CommandCollectionModel SearchCommandModelWithUUID(string uuid)
        {
            // Returns the first set whose UUID matches, or null, scanning every group in order.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.UUID == uuid)
                    {
                        return cm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 查找功能UUID
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public CommandCollectionModel SearchCommandModelWithFUUID(string uuid)
        {
            // Finds the set that contains a function with this UUID. Each entry is round-tripped
            // through JSON to read its UUID, so the cost grows with the total number of functions
            // in the project.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    foreach (var obj in cm.FunctionList)
                    {
                        if (JsonConvert.DeserializeObject<FunctionBaseModel>(JsonConvert.SerializeObject(obj)).UUID == uuid)
                        {
                            return cm;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 查找指令UUID是否存在
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool SearchCommandUUID(string uuid)
        {
            // Same scan as SearchCommandModelWithUUID but returns only whether a match exists.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.UUID == uuid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 获取音量操作类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetVolumeType(FunctionVolumeModel.VolumeType type)
        {
            // Set and any value other than the three checked here map to the set-volume label.
            if (type == FunctionVolumeModel.VolumeType.Increase)
            {
                return "音量加";
            }
            else if (type == FunctionVolumeModel.VolumeType.Decrease)
            {
                return "音量减";
            }
            else if (type == FunctionVolumeModel.VolumeType.Mute)
            {
                return "静音";
            }
            else
            {
                return "设置音量";
            }
        }

        /// <summary>
        /// 获取视频播放模式
        /// </summary>
        /// <param name="vpm"></param>
        /// <returns></returns>
        private string GetVideoPlayMode(ClientVideoPlayModel vpm)
        {
            // The final branch covers every mode other than the four checked, not just the
            // group-event mode.
            if (vpm.PlayMode == ClientVideoPlayModel.Mode.Loop)
            {
                return "单个循环";
            }
            else if (vpm.PlayMode == ClientVideoPlayModel.Mode.GroupLoop)
            {
                return "组循环";
            }
            else if (vpm.PlayMode == ClientVideoPlayModel.Mode.Once)
            {
                return "不循环";
            }
            else if (vpm.PlayMode == ClientVideoPlayModel.Mode.Timing)
            {
                return "事件";
            }
            else
            {
                return "组事件";
            }
        }

        /// <summary>
        /// 深度递归控制函数列表-判断某条指令是否被其他指令调用，避免循环调用，导致死循环
        /// </summary>
        /// <param name="list"></param>
        /// <param name="uuid"></param>
        /// <returns></returns>
        public bool SearchCommandModelInDeep(ObservableCollection<object> list, string uuid)
        {
            // Returns true when the list calls the set with this uuid, either directly or through
            // any chain of called sets. For example, if A calls B and B calls C, searching A's
            // list for C's UUID is true. No visited sets are recorded, so the walk ends only when
            // the reachable calls contain no loop.
            foreach (var obj in list)
            {
                string str = JsonConvert.SerializeObject(obj);
                FunctionBaseModel bmdl = JsonConvert.DeserializeObject<FunctionBaseModel>(str);
                if (bmdl.FType == FunctionBaseModel.FunctionType.RunCommandCollection)
                {
                    FunctionRunCommandCollectionModel fmdl = JsonConvert.DeserializeObject<FunctionRunCommandCollectionModel>(str);
                    if (fmdl.CommandUUID == uuid)
                    {
                        return true;
                    }
                    // A call to a set UUID that no longer exists is skipped rather than treated as
                    // a match.
                    CommandCollectionModel cm = SearchCommandModelWithUUID(fmdl.CommandUUID);
                    if (cm is not null)
                    {
                        if (SearchCommandModelInDeep(cm.FunctionList, uuid))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region 组管理
        /// <summary>
        /// 查找组
        /// </summary>
        /// <param name="gid"></param>
        /// <returns></returns>
        public GroupModel SearchGroupModelWithGid(long gid)
        {
            // Returns the first group whose Id matches, or null if none does.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                if (g.Id == gid)
                {
                    return g;
                }
            }
            return null;
        }

        /// <summary>
        /// 删除指令
        /// </summary>
        /// <param name="gm"></param>
        /// <param name="cm"></param>
        public void DeleteCommandCollection(GroupModel gm, CommandCollectionModel cm)
        {
            // Removes the set from the group only. A thread already running it is not stopped and
            // stays in the thread list until it finishes.
            gm.CommandList.Remove(cm);
        }

        /// <summary>
        /// 新增指令集
        /// </summary>
        /// <param name="commandName"></param>
        /// <param name="isOutput"></param>
        /// <param name="groupId"></param>
        /// <param name="memo"></param>
        /// <returns></returns>
        public bool NewCommandCollection(string commandName, bool isOutput, long groupId, string memo)
        {
            // The new set is added only when a group with groupId exists; otherwise it is dropped
            // and false is returned.
            CommandCollectionModel cm = new CommandCollectionModel(commandName, groupId, memo) { IsOutput = isOutput };
            // Only the first group with this Id receives the set. The name is not checked for
            // duplicates here.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                if (g.Id == groupId)
                {
                    g.CommandList.Add(cm);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 新建克隆的命令集
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string NewCommandCollectionName(string name)
        {
            // For source name X this returns X-Clone, or, if that is taken, the first free name
            // among X-Clone1, X-Clone2 and so on. It returns null only if every suffix below
            // 999999999 is taken. Names are checked across all groups.
            name += "-Clone";
            if (!SearchCommandCollectionName(name))
            {
                return name;
            }
            else
            {
                for (int i = 1; i < 999999999; i++)
                {
                    string nn = name + i;
                    if (!SearchCommandCollectionName(nn))
                    {
                        return nn;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 查找指令集名称是否存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool SearchCommandCollectionName(string name)
        {
            // Same name test as SearchCommandName, exact and across all groups.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.CommandName == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 查找指令
        /// </summary>
        /// <param name="name"></param>
        public CommandCollectionModel SearchCommandCollectionModelWithName(string name)
        {
            // Same lookup as SearchCommandModelWithName: the first match in group order wins.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.CommandName == name)
                    {
                        return cm;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 设置指令运行状态
        /// </summary>
        /// <param name="name"></param>
        /// <param name="run"></param>
        public void IsRunCommandCollectionModelWithName(string name, bool run)
        {
            // Sets the flag on every set with this name, not only the first. The stop paths depend
            // on this, since threads know their set only by name.
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                foreach (var cm in g.CommandList)
                {
                    if (cm.CommandName == name)
                    {
                        cm.IsRunning = run;
                    }
                }
            }
        }

        /// <summary>
        /// 克隆指令
        /// </summary>
        /// <param name="gm"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool CloneCommandCollectionModel(GroupModel gm, CommandCollectionModel cmd)
        {
            //序列化指令集对象
            CommandCollectionModel cmdl = JsonConvert.DeserializeObject<CommandCollectionModel>(JsonConvert.SerializeObject(cmd));
            // The JSON round trip gives a copy that shares no objects with the source. New UUIDs
            // are assigned so the copy and its functions are not confused with the originals in
            // UUID lookups.
            cmdl.UUID = Guid.NewGuid().ToString();
            // After the round trip each function entry is a JObject, because that is how Json.NET
            // builds objects inside an object-typed collection, so the UUID can be replaced by
            // key.
            foreach (JObject fm in cmdl.FunctionList)
            {
                fm["UUID"] = Guid.NewGuid().ToString();
            }

            //新建指令集名称
            string n = NewCommandCollectionName(cmdl.CommandName);
            // If no free clone name is found the copy is discarded and nothing is added.
            if (n is null)
            {
                return false;
            }
            cmdl.CommandName = n;
            // GroupId is copied from the source set and not changed here, even if gm is another
            // group.
            gm.CommandList.Add(cmdl);
            return true;
        }


        /// <summary>
        /// 查找组
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public GroupModel SearchGroupModelWithName(string name)
        {
            if (name == null)
            {
                return null;
            }
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                // Group names are stored as UTF-8 bytes, so each one is decoded before an exact,
                // case-sensitive comparison.
                if (Encoding.UTF8.GetString(g.Name) == name)
                {
                    return g;
                }
            }
            return null;
        }

        /// <summary>
        /// 新建组克隆名称
        /// </summary>
        /// <param name="gname"></param>
        /// <returns></returns>
        public string NewGroupCloneName(byte[] gname)
        {
            string oName = Encoding.UTF8.GetString(gname);
            // For group A the first try is A followed by the copy suffix. If that exists, the
            // inner loop tries the same name with (1), (2) and so on and returns the first free
            // one, so the outer loop normally runs only once.
            for (int i = 0; i < 999999999; i++)
            {
                oName = oName + " - 副本";
                if (SearchGroupModelWithName(oName) is null)
                {
                    return oName;
                }
                else
                {
                    for (int j = 1; j < 999999999; j++)
                    {
                        string newName = oName + "(" + j + ")";
                        if (SearchGroupModelWithName(newName) is null)
                        {
                            return newName;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取最大ID
        /// </summary>
        /// <returns></returns>
        public long MaxGroupId()
        {
            // On an empty group list Enumerable.Max throws InvalidOperationException. NewGroup
            // avoids that by checking the count first.
            return ProjectManager.Instance.Project.GroupList.Max(i => i.Id);
        }

        /// <summary>
        /// 新建组
        /// </summary>
        /// <param name="gname"></param>
        /// <returns></returns>
        public GroupModel NewGroup(string gname)
        {
            // Null or empty names are refused, and the name is trimmed before the duplicate check
            // and before storing.
            if (gname == null || gname == "")
            {
                return null;
            }
            gname = gname.Trim();
            long tmpId = 1;
            // A new Id is one more than the current highest Id, not a filled gap. For example,
            // groups with Ids 1 and 4 give 5, and an empty list gives 1. A duplicate name returns
            // null without adding anything.
            if (ProjectManager.Instance.Project.GroupList.Count > 0)
            {
                //判断名称是否重复
                foreach (var g in ProjectManager.Instance.Project.GroupList)
                {
                    string groupName = Encoding.UTF8.GetString(g.Name);
                    if (gname == groupName)
                    {
                        return null;
                    }
                }

                tmpId = ProjectManager.Instance.Project.GroupList.Max(i => i.Id) + 1;
            }
            GroupModel gm = new GroupModel
            {
                Id = tmpId,
                Name = Encoding.UTF8.GetBytes(gname),
                CommandList = new ObservableCollection<CommandCollectionModel>(),
                IsVisibility = Visibility.Visible
            };
            ProjectManager.Instance.Project.GroupList.Add(gm);
            return gm;
        }

        /// <summary>
        /// 查找组名称是否存在
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool SearchGroupName(string groupName)
        {
            foreach (var g in ProjectManager.Instance.Project.GroupList)
            {
                if (Encoding.UTF8.GetString(g.Name) == groupName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 更新组
        /// </summary>
        /// <param name="gname"></param>
        /// <param name="gid"></param>
        /// <returns></returns>
        public string UpdateGroup(string gname, long gid)
        {
            if (gname == null || gname == "")
            {
                return "请输入【组名】";
            }
            gname = gname.Trim();
            // An unknown gid changes nothing and still returns null, the same result as a
            // successful rename. The result is an error message or null.
            var g = ProjectManager.Instance.Project.GroupList.Where(i => i.Id == gid).FirstOrDefault();
            if (g is not null)
            {
                //判断名称是否重复
                foreach (var item in ProjectManager.Instance.Project.GroupList)
                {
                    string groupName = Encoding.UTF8.GetString(item.Name);
                    if (gname == groupName)
                    {
                        return "【组名】已存在";
                    }
                }

                g.Name = Encoding.UTF8.GetBytes(gname);
                // Only a successful rename saves the project. The other group methods here change
                // the project in memory and leave saving to the caller.
                ProjectManager.Instance.Save(true);
            }
            return null;
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="gid"></param>
        public void DeleteGroup(long gid)
        {
            // The scan runs from the end so every group with this Id is removed. The group's sets
            // go with it, and running threads are not stopped.
            for (int i = ProjectManager.Instance.Project.GroupList.Count - 1; i >= 0; i--)
            {
                GroupModel g = ProjectManager.Instance.Project.GroupList[i];
                if (g.Id == gid)
                {
                    ProjectManager.Instance.Project.GroupList.Remove(g);
                }
            }
        }

        /// <summary>
        /// The first group in list absorbs the others. For example, with groups G1, G2 and G3,
        /// every set from G2 and G3 is appended to G1 with its GroupId changed to G1's Id, and G2
        /// and G3 are removed from the project. The list passed in is not modified.
        /// </summary>
        public bool CombineGroup(ObservableCollection<GroupModel> list)
        {
            //合并必须有两个及以上的组
            if (list.Count <= 1)
            {
                return false;
            }
            //作为本组
            GroupModel cg = list[0];
            for (int i = 1; i < list.Count; i++)
            {
                GroupModel g = list[i];
                //更新被合并的组指令ID为本组
                foreach (CommandCollectionModel cm in g.CommandList)
                {
                    cm.GroupId = cg.Id;
                    // The moved sets are added to the target but not removed from their old
                    // group's list. That group object is dropped from the project right after.
                    cg.CommandList.Add(cm);
                }
                //删除被合并的组
                ProjectManager.Instance.Project.GroupList.Remove(g);
            }
            return true;
        }
        #endregion


        /// <summary>
        /// 判断字符串是否为指令名称
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool IsCommand(string str)
        {
            // Accepts 4 to 30 characters of ASCII letters, digits, underscore or hyphen and
            // nothing else. For example, run_01 passes, while ab and names with spaces fail. A
            // null argument makes Regex.IsMatch throw ArgumentNullException.
            return Regex.IsMatch(str, "^[0-9a-zA-Z_\\-]{4,30}$");
        }

        #region 功能方法
        /// <summary>
        /// 延时执行
        /// </summary>
        /// <param name="obj"></param>
        private void RunFunctionDelay(object obj)
        {
            RunFunctionModel rfm = (RunFunctionModel)obj;
            //执行单条指令
            string objString = JsonConvert.SerializeObject(rfm.FunctioinModel);
            FunctionBaseModel fmdl = JsonConvert.DeserializeObject<FunctionBaseModel>(objString);

            // Delay is in seconds and becomes whole milliseconds by truncation. Delay 1.5 gives
            // 1500 ms and 0.0125 gives 12 ms. Any delay of 0.01 or less, including zero or
            // negative values, waits the 10 ms minimum.
            int ms = 10;
            if (fmdl.Delay > 0.01)
            {
                ms = (int)(fmdl.Delay * 1000);
            }
            //延时
            Thread.Sleep(ms);
            // Runs on the same thread right after the sleep. A set's functions therefore never
            // overlap each other.
            RunFunction(rfm);
        }
        /// <summary>
        /// 执行客户端程序中的功能函数
        /// </summary>
        /// <param name="obj"></param>
        public void RunFunction(object obj)
        {
            //运行时检查服务端是否已启动
            if (ServerManager.Instance.State != SuperSocket.SocketBase.ServerState.Running)
            {
                // Both checks run before every function, not just once per set. On failure
                // StopAllCommand aborts every registered set thread, including this one when
                // RunFunction runs inside a set.
                DebugManager.Instance.ErrorOutput("执行失败：请先启动服务端");
                StopAllCommand(false);
                return;
            }

            //执行时检查是否未激活
            if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.NotActive)
            {
                DebugManager.Instance.ErrorOutput("执行失败：请先激活软件");
                StopAllCommand(false);
                return;
            }

            RunFunctionModel rfm = (RunFunctionModel)obj;
            string commandName = rfm.CommandName;
            // A non-empty set name is wrapped in angle brackets for log messages. Quick commands
            // pass an empty name, so their messages carry no name.
            if (commandName != "")
            {
                commandName = "<" + commandName + ">";
            }

            string objString = JsonConvert.SerializeObject(rfm.FunctioinModel);
            FunctionBaseModel fmdl = JsonConvert.DeserializeObject<FunctionBaseModel>(objString);
            switch (fmdl.FType)                                                              //判断功能类型
            {
                #region 调用指令
                case FunctionBaseModel.FunctionType.RunCommandCollection:
                    FunctionRunCommandCollectionModel cmclmdl = JsonConvert.DeserializeObject<FunctionRunCommandCollectionModel>(objString);
                    // The target set is found by UUID, so renaming it does not break the call.
                    CommandCollectionModel ccm = SearchCommandModelWithUUID(cmclmdl.CommandUUID);
                    if (ccm is not null)
                    {
                        RunCommandModel runCmd = new RunCommandModel(ccm, false, rfm.IsOutput, false);
                        if (rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "调用指令】指令名：<" + ccm.CommandName + ">");
                        }

                        // The called set runs inline on this thread and bypasses
                        // CheckAndRunCommand. So no repeat, blocking or stop rules are applied, no
                        // thread is registered, and IsRunning is not set. If the called set has
                        // RunLoop set, this thread stays in its loop and the caller's later
                        // functions do not run.
                        RunCommandCollection(runCmd);
                    }
                    else
                    {
                        if (rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionErrorOutput("【" + GetFunctionName(rfm.FunctioinModel) + "】执行失败 指令未找到");
                        }
                    }
                    break;
                #endregion

                #region 显示隐藏窗口
                case FunctionBaseModel.FunctionType.ShowHideWnd:
                    FunctionClientModel hwmdl = JsonConvert.DeserializeObject<FunctionClientModel>(objString);
                    // The show-hide command is sent with output off, whatever the caller's output
                    // flag.
                    ServerManager.Instance.SendToClient(hwmdl.IP, "CMMD", hwmdl, false);
                    break;
                #endregion

                #region 开机
                case FunctionBaseModel.FunctionType.WakeUp:
                    FunctionClientModel cmlwu = JsonConvert.DeserializeObject<FunctionClientModel>(objString);
                    // All-clients wake-up goes through ServerManager. A single wake-up is sent by
                    // MAC address, and the success line is logged only when WakeUp returns true
                    // and output is on.
                    if (cmlwu.IsAllClient)
                    {
                        ServerManager.Instance.AllClientWakeUp();
                        if (rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "唤醒】所有主机");
                        }
                    }
                    else
                    {
                        //发送唤醒
                        if (ClientManager.Instance.WakeUp(cmlwu.MacAddress))
                        {
                            if (rfm.IsOutput)
                            {
                                DebugManager.Instance.FunctionInfoOutput("【" + commandName + "唤醒】Mac地址：" + cmlwu.MacAddress + "（" + cmlwu.IP + "）");
                            }
                        }
                    }
                    break;
                #endregion

                #region 关机
                case FunctionBaseModel.FunctionType.Shutdown:
                    FunctionClientModel cml = JsonConvert.DeserializeObject<FunctionClientModel>(objString);
                    // For one client the function is sent to its IP. Success is logged only when
                    // SendToClient returns true and output is on.
                    if (cml.IsAllClient)
                    {
                        ServerManager.Instance.AllClientShutdown();
                        if (rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "关机】所有主机");
                        }
                    }
                    else
                    {
                        //发送关机
                        if (ServerManager.Instance.SendToClient(cml.IP, "CMMD", cml, rfm.IsOutput) && rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "关机】主机：" + cml.IP);
                        }
                    }
                    break;
                #endregion

                #region 重启
                case FunctionBaseModel.FunctionType.Reboot:
                    FunctionClientModel cmlrb = JsonConvert.DeserializeObject<FunctionClientModel>(objString);
                    if (cmlrb.IsAllClient)
                    {
                        ServerManager.Instance.AllClientReboot();
                        if (rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "重启】所有主机");
                        }
                    }
                    else if (ServerManager.Instance.SendToClient(cmlrb.IP, "CMMD", cmlrb, rfm.IsOutput) && rfm.IsOutput)
                    {
                        DebugManager.Instance.FunctionInfoOutput("【重启】主机：" + cmlrb.IP);
                    }
                    break;
                #endregion

                #region 发送UDP/TCP指令
                case FunctionBaseModel.FunctionType.Udp:
                case FunctionBaseModel.FunctionType.Tcp:
                    FunctionUdpModel udpmdl = JsonConvert.DeserializeObject<FunctionUdpModel>(objString);
                    // UDP and TCP share the model and the log line. Only the label and the
                    // transport below differ.
                    string tip = fmdl.FType == FunctionBaseModel.FunctionType.Udp ? "UDP" : "TCP";
                    if (rfm.IsOutput)
                    {
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + tip + "】" + udpmdl.IP + ":" + udpmdl.Port + " [" + (udpmdl.IsHex ? "16进制" : "文本") + "] " + udpmdl.Content);
                    }
                    if (fmdl.FType == FunctionBaseModel.FunctionType.Udp)
                    {
                        // A new UdpClient is created for every send and disposed after it. The
                        // content, IP and port are parsed inside the try, so a malformed one is
                        // logged like a failed send.
                        using UdpClient uc = new UdpClient();
                        try
                        {
                            byte[] bts;
                            //16进制
                            if (udpmdl.IsHex)
                            {
                                bts = Helper.HexStrToByte(udpmdl.Content);
                            }
                            //字符串
                            else
                            {
                                bts = Encoding.UTF8.GetBytes(udpmdl.Content);
                            }
                            // IPAddress.Parse accepts only a literal IP address, not a host name.
                            // A parse failure throws into the catch below like any send error.
                            IPEndPoint iep = new IPEndPoint(IPAddress.Parse(udpmdl.IP), udpmdl.Port);
                            uc.Send(bts, bts.Length, iep);
                        }
                        catch (Exception ex)
                        {
                            DebugManager.Instance.ErrorOutput("【" + commandName + tip + "】执行失败 （" + udpmdl.IP + ":" + udpmdl.Port + "）" + ex.Message);
                        }
                    }
                    else
                    {
                        // TCP goes through ServerManager.SendTCP, which is passed the output flag.
                        // No error handling is done here.
                        ServerManager.Instance.SendTCP(udpmdl.IP, udpmdl.Port, udpmdl.IsHex, udpmdl.Content, rfm.IsOutput);
                    }
                    break;
                #endregion

                #region 进程管理
                case FunctionBaseModel.FunctionType.RunExternalApp:
                    FunctionProcessModel pmdl = JsonConvert.DeserializeObject<FunctionProcessModel>(objString);
                    if (ServerManager.Instance.SendToClient(pmdl.IP, "CMMD", pmdl, rfm.IsOutput))
                    {
                        // This success line is logged whether or not output is on, using the full
                        // form of GetCommandDesc.
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + " 控制程序】主机：" + GetCommandDesc(pmdl, false));
                    }
                    break;
                #endregion

                #region 系统功能
                case FunctionBaseModel.FunctionType.SystemControl:
                    FunctionSystemModel sysmdl = JsonConvert.DeserializeObject<FunctionSystemModel>(objString);
                    switch (sysmdl.Mode)
                    {
                        // Free mode does nothing. Only ShowHideWnd is sent to the client.
                        case FunctionSystemModel.SystemMode.Free:
                            break;
                        case FunctionSystemModel.SystemMode.ShowHideWnd:
                            if (ServerManager.Instance.SendToClient(sysmdl.IP, "CMMD", sysmdl, rfm.IsOutput))
                            {
                                DebugManager.Instance.FunctionInfoOutput("【隐藏任务栏】主机：" + GetCommandDesc(sysmdl, false));
                            }
                            break;
                    }
                    break;
                #endregion

                #region 音量控制
                case FunctionBaseModel.FunctionType.VolumeSetting:
                    // Under the Basic activation state, volume, serial, audio, video, browser, PDF
                    // and PPT functions return silently without sending. The return behaves like
                    // break, since nothing follows the switch.
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    FunctionVolumeModel vmdl = JsonConvert.DeserializeObject<FunctionVolumeModel>(objString);
                    if (ServerManager.Instance.SendToClient(vmdl.IP, "CMMD", vmdl, rfm.IsOutput))
                    {
                        string fip = vmdl.IP;
                        string fn = GetVolumeType(vmdl.Type);
                        string fc = vmdl.Type == FunctionVolumeModel.VolumeType.Set ? "：" + vmdl.Value : "：" + vmdl.Value;
                        if (rfm.IsOutput)
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "音量控制】主机：" + fip + " " + fn + fc);
                        }
                    }
                    break;
                #endregion

                #region 串口
                case FunctionBaseModel.FunctionType.Serial:
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    FunctionSerialModel smdl = JsonConvert.DeserializeObject<FunctionSerialModel>(objString);
                    // The success line is logged whenever the send succeeds, without checking
                    // output.
                    if (ServerManager.Instance.SendToClient(smdl.IP, "CMMD", smdl, rfm.IsOutput))
                    {
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + "串口】主机" + smdl.IP + "（" + smdl.PortName + "）" + smdl.Content);
                    }
                    break;
                #endregion

                #region 音频控制
                case FunctionBaseModel.FunctionType.AudioControl:
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    FunctionAudioModel amdl = JsonConvert.DeserializeObject<FunctionAudioModel>(objString);
                    string controlName = "";
                    // The control name is used only in the log line. Control values other than
                    // Play, Loop and Stop log with an empty name.
                    switch (amdl.Control)
                    {
                        case FunctionAudioModel.ControlType.Play:
                            controlName = "播放";
                            break;
                        case FunctionAudioModel.ControlType.Loop:
                            controlName = "循环播放";
                            break;
                        case FunctionAudioModel.ControlType.Stop:
                            controlName = "停止";
                            break;
                    }
                    if (ServerManager.Instance.SendToClient(amdl.IP, "CMMD", amdl, rfm.IsOutput))
                    {
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + "音频控制】主机：" + amdl.IP + " " + controlName);
                    }
                    break;
                #endregion

                #region 视频控制
                case FunctionBaseModel.FunctionType.VideoControl:
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    {
                        FunctionVideoModel vfm = JsonConvert.DeserializeObject<FunctionVideoModel>(objString);
                        // The project's whole video group list is attached to the outgoing model
                        // so the client receives it with the command.
                        vfm.VideoGroupList = ProjectManager.Instance.Project.VideoGroupList;
                        // The player is looked up by id. When it exists, its ShowControls is set
                        // from the current configuration before sending.
                        vfm.VideoPlayer = VideoManager.Instance.SearchVideoPlayerModelWithId(vfm.PlayerId);
                        if (vfm.VideoPlayer is not null)
                        {
                            vfm.VideoPlayer.ShowControls = ConfigManager.Instance.Config.PlayerShowControls;
                        }
                        if (ServerManager.Instance.SendToClient(vfm.IP, "CMMD", vfm, rfm.IsOutput))
                        {
                            DebugManager.Instance.FunctionInfoOutput("【" + commandName + "视频控制】主机：" + GetCommandDesc(vfm, false));
                        }
                        //置空。待播放时写入group
                        vfm.VideoGroupList = null;
                        break;
                    }
                #endregion

                #region 浏览器控制
                case FunctionBaseModel.FunctionType.BrowserControl:
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    FunctionWebModel wmdl = JsonConvert.DeserializeObject<FunctionWebModel>(objString);
                    if (ServerManager.Instance.SendToClient(wmdl.IP, "CMMD", wmdl, rfm.IsOutput))
                    {
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + "浏览器控制】主机：" + GetCommandDesc(wmdl, false));
                    }
                    break;
                #endregion

                #region PDF控制
                case FunctionBaseModel.FunctionType.PDFControl:
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    FunctionPDFModel pdfmdl = JsonConvert.DeserializeObject<FunctionPDFModel>(objString);
                    if (ServerManager.Instance.SendToClient(pdfmdl.IP, "CMMD", pdfmdl, rfm.IsOutput))
                    {
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + "PDF控制】主机：" + GetCommandDesc(pdfmdl, false));
                    }
                    break;
                #endregion

                #region ppt控制
                case FunctionBaseModel.FunctionType.PPTControl:
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic) return;
                    FunctionPPTModel pptmdl = JsonConvert.DeserializeObject<FunctionPPTModel>(objString);
                    if (ServerManager.Instance.SendToClient(pptmdl.IP, "CMMD", pptmdl, rfm.IsOutput))
                    {
                        DebugManager.Instance.FunctionInfoOutput("【" + commandName + "PPT控制】主机：" + GetCommandDesc(pptmdl, false));
                    }
                    break;
                #endregion

                #region 扩展功能
                case FunctionBaseModel.FunctionType.ExtensionFunction:
                    // Extension functions are refused for both Basic and Pro. NotActive already
                    // returned at the top, so they run only in the remaining activation states.
                    if (ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Basic || ActiveManager.Instance.ActiveState == ActiveManager.ActiveStateType.Pro)
                    {
                        break;
                    }
                    FunctionExtensionModel emdl = JsonConvert.DeserializeObject<FunctionExtensionModel>(objString);
                    //调用类库执行功能
                    ExtensionManager.Instance.RunFunc(emdl, commandName);
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// 修改功能
        /// </summary>
        /// <param name="flist"></param>
        /// <param name="functionModel"></param>
        public void UpdateFunctionToCommandCollectionModel(ObservableCollection<object> flist, object functionModel)
        {
            // Replaces the first entry whose UUID matches functionModel's UUID, and does nothing
            // if there is no match. functionModel is cast to FunctionBaseModel, so another type
            // throws InvalidCastException. The replaced slot then holds the typed model, while
            // AddFunctionToCommandCollectionModel stores JObjects, so a list can mix both kinds.
            for (int i = 0; i < flist.Count; i++)
            {
                string fmString = JsonConvert.SerializeObject(flist[i]);
                if (JsonConvert.DeserializeObject<FunctionBaseModel>(fmString).UUID == ((FunctionBaseModel)functionModel).UUID)
                {
                    flist[i] = functionModel;
                    break;
                }
            }
        }

        /// <summary>
        /// 添加功能并设置UUID
        /// </summary>
        /// <param name="flist"></param>
        /// <param name="functionModel"></param>
        public void AddFunctionToCommandCollectionModel(ObservableCollection<object> flist, object functionModel)
        {
            // Any UUID already on the model is overwritten with a fresh one. The entry is stored
            // as a JObject, not as the typed model passed in.
            JObject functionJObject = JObject.Parse(JsonConvert.SerializeObject(functionModel));
            functionJObject["UUID"] = Guid.NewGuid().ToString();
            flist.Add(functionJObject);
        }

        /// <summary>
        /// 删除功能
        /// </summary>
        public void DeleteFunction(string ccuuid, object functionModel)
        {
            // An unknown set UUID returns without doing anything.
            CommandCollectionModel cm = SearchCommandModelWithUUID(ccuuid);
            if (cm is null)
            {
                return;
            }
            FunctionBaseModel fb = JsonConvert.DeserializeObject<FunctionBaseModel>(JsonConvert.SerializeObject(functionModel));

            ObservableCollection<object> flist = cm.FunctionList;
            // Entries are compared by UUID after a JSON round trip. Only the last matching entry
            // is removed, because the scan runs from the end and stops at the first match it
            // finds.
            for (int i = flist.Count - 1; i >= 0; i--)
            {
                if (JsonConvert.DeserializeObject<FunctionBaseModel>(JsonConvert.SerializeObject(flist[i])).UUID == fb.UUID)
                {
                    flist.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Object转指令集
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public CommandCollectionModel ObjectToCommandCollectionModel(object obj)
        {
            try
            {
                // Any serialization or conversion error gives null. A null obj also gives null,
                // because it serializes to the JSON null literal.
                return JsonConvert.DeserializeObject<CommandCollectionModel>(JsonConvert.SerializeObject(obj));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Object转功能
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public FunctionBaseModel ObjectToFunctionBaseModel(object obj)
        {
            try
            {
                // Same pattern as ObjectToCommandCollectionModel: errors and null input both give
                // null, and only the base fields are filled.
                return JsonConvert.DeserializeObject<FunctionBaseModel>(JsonConvert.SerializeObject(obj));
            }
            catch
            {
                return null;
            }
        }
        #endregion

    }
}
