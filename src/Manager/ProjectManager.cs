/*
 * Holds the single open project in memory and moves it between disk, the UI and the other
 * managers. LoadFromFile reads a file and decrypts it with AES when isEncryption is set. It then
 * deserializes a ProjectModel, rejects a FileVer below 3 and resets the connection and running
 * flags. Last, it stores the path in the registry through RegManager and raises a success or
 * failure event. Save writes an optional backup and then the file at the path last stored in the
 * registry, both through SaveAs, which uses the same encoding as the load. Other helpers build
 * undo copies of the group list, refresh the served web folder, sum command durations and keep
 * trial serial numbers on the loaded project.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Models;
using Common.Models.Client;
using ZalvaTec.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace ZalvaTec.Manager
{
    public class ProjectManager : ObservableObject
    {
        public string MachineNumber = Common.Helper.MachineNumber;
        /// <summary>
        /// Time of the last backup written by Save. It starts at construction, so a save within 250
        /// ms of creating the instance writes no backup.
        /// </summary>
        private DateTime backupDateTime = DateTime.Now;

        #region 单例
        /// <summary>
        /// Lazy builds the instance on the first read of Instance, and its default thread-safe mode
        /// builds it only once even when threads race for it.
        /// </summary>
        private static readonly Lazy<ProjectManager> _instance = new Lazy<ProjectManager>(() => new ProjectManager());
        public static ProjectManager Instance { get { return _instance.Value; } }

        /// <summary>
        /// Assembly version with a fixed suffix appended. It is shown in the window title and sent
        /// as the ver query of the update request.
        /// </summary>
        public static string Ver = Assembly.GetExecutingAssembly().GetName().Version.ToString() + ".20250516";

        public ProjectManager()
        {

        }
        #endregion

        #region 属性
        private ProjectModel projectModel;
        /// <summary>
        /// Raises change notifications, so bindings refresh when LoadFromFile or New replaces the
        /// whole project.
        /// </summary>
        public ProjectModel Project
        {
            get { return projectModel; }
            set { SetProperty(ref projectModel, value); }
        }

        private bool loadSuccess;
        /// <summary>
        /// Set true only at the end of a complete load. Nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool LoadSuccess
        {
            get { return loadSuccess; }
            set { SetProperty(ref loadSuccess, value); }
        }

        private bool isShowCommandLeftView;

        public bool IsShowCommandLeftView
        {
            get { return isShowCommandLeftView; }
            set { SetProperty(ref isShowCommandLeftView, value); }
        }

        private string filePath;
        /// <summary>
        /// Read-only. Only a successful LoadFromFile changes it, so SaveAs to another path leaves
        /// it as it was.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
        }
        #endregion

        #region ppt文件读写
        /// <summary>
        /// Receives the file name the load was tried with, which is null when no file was given.
        /// </summary>
        public delegate void OnHandler(string fileName);
        public event OnHandler OnLoadFromFileSuccess;
        public event OnHandler OnLoadFromFileFailed;

        /// <summary>
        /// Selects AES for both LoadFromFile and SaveAs. If it is changed, files written under the
        /// other setting no longer load: the JSON parse or the decryption throws, and the load
        /// reports a damaged file.
        /// </summary>
        private readonly bool isEncryption = true;

        /// <summary>
        /// The same Key and IV are used for every file, so identical JSON always encrypts to
        /// identical bytes. Both must stay unchanged for files already written to remain readable.
        /// </summary>
        private readonly byte[] Key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
        private readonly byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");

        /// <summary>
        /// Checks run in order: null name, missing file, decode, JSON, version. Each failure logs a
        /// message, raises OnLoadFromFileFailed and leaves Project, FilePath and LoadSuccess as
        /// they were.
        /// </summary>
        public void LoadFromFile(string fn)
        {
            if (fn == null)
            {
                DebugManager.Instance.ErrorOutput("加载文件失败：请新建项目");
                OnLoadFromFileFailed.Invoke(fn);
                return;
            }

            if (!File.Exists(fn))
            {
                DebugManager.Instance.ErrorOutput("加载文件失败：文件不存在（" + fn + "）");
                OnLoadFromFileFailed.Invoke(fn);
                return;
            }

 
            // The whole file is read into memory before it is decoded. FileShare.Write lets
            // another writer keep the file open meanwhile.
            using (FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read, FileShare.Write))
            {
                byte[] data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
                fs.Close();
 
                // Catches failures from decryption (for example bad padding from a wrong key or a
                // plain JSON file) and from JSON parsing, and reports all of them as a damaged
                // file.
                try
                {
                    string json = string.Empty;
                    if (isEncryption)
                    {
                        json = DecryptStringFromBytes_Aes(data);
                    }
                    else
                    {
                        json = Encoding.UTF8.GetString(data);
                    }

                    // Json.NET returns null for the JSON text "null", which is the case the else
                    // branch handles.
                    ProjectModel prj = JsonConvert.DeserializeObject<ProjectModel>(json);
                    if (prj != null)
                    {
                        // Files with FileVer 0, 1 or 2 are rejected; 3 and above load.
                        if (prj.FileVer < 3)
                        {
                            DebugManager.Instance.ErrorOutput("加载文件失败：文件版本不兼容（" + prj.FileVer + "）");
                            OnLoadFromFileFailed.Invoke(fn);
                            return;
                        }
                    }
                    else
                    {
                        DebugManager.Instance.ErrorOutput("加载文件失败：文件可能已损坏（" + fn + "）");
                        OnLoadFromFileFailed.Invoke(fn);
                        return;
                    }
                    // Project changes only here, after every check has passed.
                    Project = prj;
                }
                catch
                {
                    DebugManager.Instance.ErrorOutput("加载文件失败：文件可能已损坏（" + fn + "）");
                    OnLoadFromFileFailed.Invoke(fn);
                    return;
                }
            }

            // Saved connection flags come from an earlier session, so every client starts as
            // disconnected until it connects again.
            foreach (var cl in Project.ClientList)
            {
                cl.Connected = false;
            }

            // A set saved while it ran is stored as running; nothing runs right after a load.
            foreach (var g in Project.GroupList)
            {
                foreach (var cmd in g.CommandList)
                {
                    cmd.IsRunning = false;
                }
            }

            // Set only after a successful parse, so a failed load keeps the earlier path.
            filePath = fn;
            LoadSuccess = true;

            DebugManager.Instance.InfoOutput("【加载文件成功】" + fn);

            // Save later reads this registry value as its target, so after a load, saves go back
            // to the loaded file.
            RegManager.ProjectFilePathSave(fn);

            OnLoadFromFileSuccess.Invoke(fn);
        }

        #endregion

        #region 项目回退相关
        /// <summary>
        /// A snapshot rebuilt on each call. Later edits to Project.GroupList do not reach it.
        /// </summary>
        public ObservableCollection<GroupModel> CloneGroupList { get; set; }
        //生成一个副本，用于回退
        public void MakeCloneGroupList()
        {
            if (Project == null)
            {
                return;
            }

            CloneGroupList = new ObservableCollection<GroupModel>();
            foreach (var groupModel in Project.GroupList)
            {
                // Deep copy by JSON round trip: edits on the clone never touch the live groups,
                // and only members that Json.NET serializes are carried over.
                var cloneGroupModel = JsonConvert.DeserializeObject<GroupModel>(JsonConvert.SerializeObject(groupModel));
                cloneGroupModel.IsVisibility = Visibility.Visible;
                CloneGroupList.Add(cloneGroupModel);

                foreach (var ccm in cloneGroupModel.CommandList)
                {
                    ccm.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Builds a fresh clone and disables the command ccm and each command whose FunctionList
        /// reaches ccm.UUID, as found by SearchCommandModelInDeep. For example, if command A runs
        /// ccm through a nested function, both A and ccm are disabled and every other command is
        /// enabled.
        /// </summary>
        public void MakeCloneGroupListForRunFunction(CommandCollectionModel ccm)
        {
            if (Project == null)
            {
                return;
            }

            MakeCloneGroupList();
            foreach (var groupModel in CloneGroupList)
            {
                foreach (var ci in groupModel.CommandList)
                {
                    if (ci.UUID == ccm.UUID)
                    {
                        ci.IsEnabled = false;
                        continue;
                    }

                    if (CommandManager.Instance.SearchCommandModelInDeep(ci.FunctionList, ccm.UUID))
                    {
                        ci.IsEnabled = false;
                        continue;
                    }

                    // Sets the flag again explicitly, so each command's state rests only on the
                    // two tests above.
                    ci.IsEnabled = true;
                }
            }
        }
        #endregion

        #region 文件生成
        private string appTitle;
        public string AppTitle
        {
            get { return appTitle; }
            set { SetProperty(ref appTitle, value); }
        }

        /// <summary>
        /// Passes straight through to Project and throws NullReferenceException while no project is
        /// loaded.
        /// </summary>
        public bool IsAutoSyncUI
        {
            get { return Project.IsAutoSyncUI; }
            set { Project.IsAutoSyncUI = value; }
        }

        /// <summary>
        /// Rebuilds the title from scratch in the form name and Ver, then " - IP:Port", then " -
        /// FilePath" only while a project exists.
        /// </summary>
        public void UpdateAppTitle()
        {
            AppTitle = "ZalvaTec " + Ver;

            AppTitle += " - " + ServerManager.Instance.IP + ":" + ServerManager.Instance.Port;

            if (Instance.Project != null)
            {
                // After New, FilePath still holds the earlier path, or null if nothing was loaded.
                AppTitle += " - " + FilePath;
            }
        }

        public void UpdateWeb()
        {
            if (!Directory.Exists(Helper.wwwPath))
            {
                // CopyWWWToFolder adds the source folder's name under the destination, so passing
                // the app-data root produces the www folder there.
                CopyWWWToFolder(AppDomain.CurrentDomain.BaseDirectory + @"www", Helper.AppDataPath("ZalvaTec"));
                ConfigManager.Instance.Config.WWWVer = Helper.wwwVer;
                ConfigManager.Instance.Save();
            }
            else
            {
                if (ConfigManager.Instance.Config.WWWVer < Helper.wwwVer)
                {
                    if (Directory.Exists(Helper.wwwPath))
                    {
                        // The destination is the www folder itself, so each subfolder lands at
                        // www\css, www\images and www\js.
                        CopyWWWToFolder(AppDomain.CurrentDomain.BaseDirectory + @"www\css", Helper.AppDataPath("ZalvaTec") + @"\www");
                        CopyWWWToFolder(AppDomain.CurrentDomain.BaseDirectory + @"www\images", Helper.AppDataPath("ZalvaTec") + @"\www");
                        CopyWWWToFolder(AppDomain.CurrentDomain.BaseDirectory + @"www\js", Helper.AppDataPath("ZalvaTec") + @"\www");
                        File.Copy(AppDomain.CurrentDomain.BaseDirectory + @"www\index.html", Helper.AppDataPath("ZalvaTec") + @"\www\index.html", true);
 
                        ConfigManager.Instance.Config.WWWVer = Helper.wwwVer;
                        ConfigManager.Instance.Save();
                    }
                }
            }

            // Makes sure the resources folder exists on every call, whichever branch ran above.
            if (!Directory.Exists(Helper.ResourcesPath))
            {
                Directory.CreateDirectory(Helper.ResourcesPath);
            }
        }
        #endregion

        #region 项目创建与保存
        /// <summary>
        /// Project is assigned before the CommandManager calls. The new project gets one group with
        /// three command collections, a fresh UI and a default video group with Id 1. FilePath and
        /// LoadSuccess are not changed.
        /// </summary>
        public void New(string name)
        {
            Project = new ProjectModel();
            Project.Name = name;

            CommandManager.Instance.NewGroup("展厅控制");

            CommandManager.Instance.NewCommandCollection("AllOpen", true, 1, "展厅全开");
            CommandManager.Instance.NewCommandCollection("AllClose", true, 1, "展厅全关");
            CommandManager.Instance.NewCommandCollection("Test", true, 1, "测试指令");

            Project.UIModel = UIManager.Instance.InitUI();
 
            Project.VideoGroupList = new ObservableCollection<Common.Models.Client.ClientVideoGroupModel>(){
                new Common.Models.Client.ClientVideoGroupModel(){
                    // The group name is stored as UTF-8 bytes, not as a string.
                    Name = Encoding.UTF8.GetBytes("默认组"),
                    Id = 1,
                    IsVisibility = Visibility.Visible,
                    VideoList = new ObservableCollection<Common.Models.Client.ClientVideoModel>()
                }
            };
        }

        /// <summary>
        /// The target is the path last stored in the registry, not FilePath. With BackupType 0 each
        /// backup gets a millisecond timestamp and a new file. With any other value the name has
        /// only the day, so every backup on one day overwrites the same file.
        /// </summary>
        public bool Save(bool backup = true)
        {
            string backup_fn;

            // With no stored path, fileName is null. File.Exists is then false, so no backup is
            // written, and SaveAs catches the FileStream exception and returns false.
            string fileName = RegManager.ProjectFilePath();
            if (!Directory.Exists(Common.Helper.ServerBackupPath))
            {
                Directory.CreateDirectory(Common.Helper.ServerBackupPath);
            }

            if (ConfigManager.Instance.Config.BackupType == 0)
            {
                backup_fn = Common.Helper.ServerBackupPath + "\\Backup_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".ccs";
            }
            else
            {
                backup_fn = Common.Helper.ServerBackupPath + "\\Backup_" + DateTime.Now.ToString("yyyyMMdd") + ".ccs";
            }

            // Backs up only when more than 250 ms have passed since the last backup, the target
            // exists and backup is true. For example, two saves 100 ms apart give one backup. The
            // backup is serialized from the in-memory Project, so it holds the same content as the
            // save that follows.
            if ((DateTime.Now - this.backupDateTime).TotalMilliseconds > 250 && File.Exists(fileName) && backup)
            {
                ProjectManager.Instance.SaveAs(backup_fn);

                this.backupDateTime = DateTime.Now;
            }

            return SaveAs(fileName);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. Any exception is written to the console and
        /// returns false. FilePath and the registry stay as they were.
        /// </summary>
        public bool SaveAs(string fn)
        {
            try
            {
                // Serializing before the file is opened means a serialization error leaves the
                // existing file untouched.
                string str = JsonConvert.SerializeObject(Project, Formatting.None);
                using (FileStream fileStream = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    if (isEncryption)
                    {
                        byte[] data = EncryptStringToBytes_Aes(str);
                        fileStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        byte[] data = Encoding.UTF8.GetBytes(str);
                        fileStream.Write(data, 0, data.Length);
                    }

                    fileStream.Flush();
                    fileStream.Close();
                    fileStream.Dispose();
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Aes算法,解密
        /// </summary>
        public string DecryptStringFromBytes_Aes(byte[] cipherText)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                // Aes.Create defaults to CBC mode with PKCS7 padding, the same settings
                // EncryptStringToBytes_Aes uses. Input that was not encrypted this way usually
                // fails the padding check and throws.
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create a decrytor to perform the stream transform.
                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader reads UTF-8 by default, which matches the StreamWriter
                        // default in EncryptStringToBytes_Aes.
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }


        /// <summary>
        /// Throws for null or empty text. Serialized JSON always has content, and SaveAs catches
        /// any exception.
        /// </summary>
        public byte[] EncryptStringToBytes_Aes(string plainText)
        {
            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");
            byte[] encrypted;
            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                // Create an encryptor to perform the stream transform.
                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using (var msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // Must come after the writer's using block: disposing the writer closes
                        // the CryptoStream, which writes the final padded block.
                        // MemoryStream.ToArray still works after the stream is closed.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;
        
        }


        #endregion

        #region 静态方法

        // 计算指定指令集中执行函数的总耗时
        public float SumCommandRunTotalDuration(CommandCollectionModel cmd)
        {
            // Recurses into nested collections. A RunCommandCollection function always adds its
            // own Delay plus the nested total; any other function adds its Delay only when CanRun
            // is set. For example, A with delay 2 (CanRun), delay 5 (not CanRun) and a run of B
            // with delay 1, where B totals 3, gives 2 + 1 + 3 = 6.
            float ret = 0;
            foreach (var func in cmd.FunctionList)
            {
                // Every entry is cast, so an entry that is not a FunctionBaseModel throws
                // InvalidCastException.
                var fmodel = (Common.Models.Function.FunctionBaseModel)func;

                if (fmodel.FType == Common.Models.Function.FunctionBaseModel.FunctionType.RunCommandCollection)
                {
                    var fmcc = (Common.Models.Function.FunctionRunCommandCollectionModel)func;
                    ret += fmcc.Delay;
                    var nextcmm = CommandManager.Instance.SearchCommandModelWithUUID(fmcc.CommandUUID);
                    // A UUID that no longer resolves adds only the call's own Delay.
                    if (nextcmm != null)
                    {
                        ret += SumCommandRunTotalDuration(nextcmm);
                    }
                    continue;
                }

                // 只计算 canrun 的函数
                if (fmodel.CanRun)
                {
                    ret += fmodel.Delay;
                }
            }
            return ret;
        }

        public int SumCommandCountOfGroup(long groupid)
        {
            // Adds the command counts of all groups with that Id, which is 0 when none match.
            return Project.GroupList.Where(i => i.Id == groupid).Sum(i => i.CommandList.Count);
        }

        /// <summary>
        /// With no project, it deactivates through ActiveManager and returns false. Otherwise it
        /// updates the first entry whose serial matches and returns true, or returns false when
        /// none match.
        /// </summary>
        public bool UpdateTrialSerialNumber(string serialNumber, bool isValid, int days)
        {
            if (Project == null)
            {
                ActiveManager.Instance.Deactived();
                return false;
            }

            for (int i = 0; i < Project.TrialSerialNumbers.Count; i++)
            {
                TrialModel tm = Project.TrialSerialNumbers[i];
                if (tm.SerialNumber == serialNumber)
                {
                    tm.Valid = isValid;
                    tm.Days = days;
                    Project.TrialSerialNumbers[i] = tm;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds without checking for duplicates, and GetTrialSerialNumber returns only the first
        /// match.
        /// </summary>
        public bool AddTrialSerialNumber(TrialModel tm)
        {
            if (Project == null)
            {
                return false;
            }

            Project.TrialSerialNumbers.Add(tm);
            return true;
        }

        public TrialModel GetTrialSerialNumber(string serialNumber)
        {
            if (Project == null)
            {
                return null;
            }

            foreach (TrialModel tm in Project.TrialSerialNumbers)
            {
                if (tm.SerialNumber == serialNumber)
                {
                    return tm;
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts 2 to 20 ASCII letters, digits, underscores or hyphens: "ab" passes, "a" and "a
        /// b" fail. Regex.IsMatch throws ArgumentNullException for null.
        /// </summary>
        public static bool IsGroup(String str)
        {
            if (Regex.IsMatch(str, @"^[0-9a-zA-Z_\-]{2,20}$"))
                return true;
            return false;
        }
        #endregion

        #region 静态方法

        /// <summary>
        /// Any other value, including one the enum does not define, maps to "Web".
        /// </summary>
        public static string GetClientType(ClientModel.ClientType type)
        {
            switch (type)
            {
                case ClientModel.ClientType.MCORE:
                    return "主机";
                case ClientModel.ClientType.IOS:
                    return "iOS";
                case ClientModel.ClientType.ANDROID:
                    return "Android";
                default:
                    return "Web";
            }
        }

        public static string GetPJLinkStatus(string str)
        {
            // Pads to at least 7 characters, then drops the first 7, which keeps only the text
            // after the reply header. For example, "%1POWR=1" becomes "1" and "%1POWR=ERR3"
            // becomes "ERR3". A string of 7 characters or fewer becomes empty and reaches the
            // failure text.
            str = str.PadLeft(7).Remove(0, 7);

            switch (str)
            {
                case "0":
                    return "Power-off (standby) status";
                case "1":
                    return "Power-on (lamp-on) status";
                case "2":
                    return "Cooling status";
                case "3":
                    return "Warm-up status";
                case "ERR3":
                    return "Unavailable time";
                default:
                    return "Projector/Display failure";
            }
        }
        #endregion

        #region 远程报告及下载控制
        /// <summary>
        /// Thread defaults to a foreground thread, so a pending request can keep the process alive
        /// until it ends.
        /// </summary>
        public void RequestUpdate()
        {
            Thread thread = new Thread(requestUpdate);
            thread.Start();
        }

        void requestUpdate()
        {
            string url = Helper.WebApiUrl + "/api/update?ver=" + Ver;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // GetResponse throws WebException for error statuses, so those, like network or
                // JSON errors, end in the catch and are ignored.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                UpdateModel um = JsonConvert.DeserializeObject<UpdateModel>(sr.ReadToEnd());
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    DebugManager.Instance.InfoOutput(um.Memo);
                }
                sr.Close();
                response.Close();
            }
            catch
            {

            }
        }
        #endregion
        #region
        /// <summary>
        /// 拷贝www文件夹
        /// </summary>
        /// <param name="sourceFolder"></param>
        /// <param name="destFolder"></param>
        /// <returns></returns>
        private bool CopyWWWToFolder(string sourceFolder, string destFolder)
        {
            // Copies sourceFolder into destFolder\<name of sourceFolder>, overwriting existing
            // files. For example, source ...\www\css and destination ...\www give ...\www\css.
            // Subfolders recurse with destfolderdir as the new destination. The first exception
            // stops the copy and returns false; files copied before it stay.
            try
            {
                string folderName = Path.GetFileName(sourceFolder);
                string destfolderdir = Path.Combine(destFolder, folderName);
                string[] filenames = Directory.GetFileSystemEntries(sourceFolder);
                foreach (string file in filenames)
                {
                    if (Directory.Exists(file))
                    {
                        string currentdir = Path.Combine(destfolderdir, Path.GetFileName(file));
                        if (!Directory.Exists(currentdir))
                        {
                            Directory.CreateDirectory(currentdir);
                        }

                        // The recursive call adds the subfolder's name under destfolderdir,
                        // matching the directory created just above.
                        CopyWWWToFolder(file, destfolderdir);
                    }
                    else
                    {
                        string destFileName = Path.Combine(destfolderdir, Path.GetFileName(file));
                        // The destination folder is created when its first file is copied, so an
                        // empty source folder creates nothing at this level.
                        if (!Directory.Exists(destfolderdir))
                        {
                            Directory.CreateDirectory(destfolderdir);
                        }

                        File.Copy(file, destFileName, true);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
        #endregion
    }
}
