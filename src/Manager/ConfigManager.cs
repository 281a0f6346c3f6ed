/*
 * Holds the application's single configuration object and stores it as indented JSON in
 * config.json under Common.Helper.ConfigPath. Load or the Config setter must fill the config field
 * before IsCanReboot runs, because IsCanReboot reads it. If the file is missing, Load creates it
 * from a default ConfigModel. If the JSON cannot be read or turns out null, Load reports this
 * through DebugManager and returns false. Save replaces the file with whatever Config holds at
 * that moment, and IsCanReboot checks a weekday name against the seven per-day reboot flags.
 */
using ZalvaTec.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace ZalvaTec.Manager
{
    /// <summary>
    /// 配置文件读取
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Computed once when the type initializes, so a later change to Common.Helper.ConfigPath
        /// does not move the file.
        /// </summary>
        private static readonly string fileName = Common.Helper.ConfigPath + "\\config.json";

        #region 单例

        /// <summary>
        /// Lazy builds the one instance on the first read of Instance. Its default mode is
        /// thread-safe, so concurrent first calls still get the same object.
        /// </summary>
        private static readonly Lazy<ConfigManager> _instance = new Lazy<ConfigManager>(() =>
        {
            return new ConfigManager();
        });

        #endregion



        /// <summary>
        /// Null until Load or the setter assigns it.
        /// </summary>
        private ConfigModel config;

        public ConfigModel Config
        {
            get { return config; }
            set { config = value; }
        }

        public static ConfigManager Instance
        {
            get { return _instance.Value; }
        }

        public bool Load()
        {
            // On first run a default configuration is written to disk so later loads find a file.
            // Save catches its own errors, so this branch returns true even if the write failed.
            if (!File.Exists(fileName))
            {
                config = new ConfigModel();
                Save();
                return true;
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Write))
            {
                // The whole file goes into one buffer and is decoded as UTF-8. The cast to int
                // limits the buffer to files under 2 GB.
                byte[] file = new byte[(int)fs.Length];
                fs.Read(file, 0, file.Length);
                try
                {
                    // JSON that deserializes to null leaves config null and is treated like a
                    // parse failure. When an exception is thrown, config keeps its previous value,
                    // but Load still returns false.
                    config = JsonConvert.DeserializeObject<ConfigModel>(Encoding.UTF8.GetString(file));
                    if (config == null)
                    {
                        DebugManager.Instance.ErrorOutput("配置文件可能已损坏 " + fileName);
                        return false;
                    }
                }
                catch (Exception e)
                {
                    DebugManager.Instance.ErrorOutput("配置文件可能已损坏 " + fileName + " " + e.Message.ToString());
                    return false;
                }

                // This block only logs the schedule. Enabled days are collected in
                // Monday-to-Sunday order; for example, Monday and Friday with RebootTime 03:30
                // logs 03:30 followed by those two day labels.
                if (config.IsReboot)
                {
                    string week = "";
                    if (config.Monday)
                        week += "周一 ";
                    if (config.Tuesday)
                        week += "周二 ";
                    if (config.Wednesday)
                        week += "周三 ";
                    if (config.Thursday)
                        week += "周四 ";
                    if (config.Friday)
                        week += "周五 ";
                    if (config.Saturday)
                        week += "周六 ";
                    if (config.Sunday)
                        week += "周日 ";

                    DebugManager.Instance.InfoOutput("【开启定时重启】" + config.RebootTime.ToString("HH:mm") + "（" + week + "）");
                }


                fs.Flush();
                fs.Close();
                fs.Dispose();
                return true;
            }
        }
        /// <summary>
        /// FileMode.Create truncates any existing file before the serialized config is written.
        /// Errors are reported through ErrorOutput instead of being thrown, so the caller gets no
        /// signal about whether the write succeeded.
        /// </summary>
        public void Save()
        {
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(JsonConvert.SerializeObject(config, Formatting.Indented));
                        sw.Flush();
                        sw.Close();
                    }
                    fs.Close();
                }
            }
            catch (Exception e)
            {
                DebugManager.Instance.ErrorOutput(e.GetType().Name + "：" + e.Message);
            }

        }

        /// <summary>
        /// Compares against exact, case-sensitive English day names such as "Friday". Any other
        /// string, including null, returns false without reading config.
        /// </summary>
        public bool IsCanReboot(string week)
        {
            if (week == "Monday" && config.Monday)
                return true;
            if (week == "Tuesday" && config.Tuesday)
                return true;
            if (week == "Wednesday" && config.Wednesday)
                return true;
            if (week == "Thursday" && config.Thursday)
                return true;
            if (week == "Friday" && config.Friday)
                return true;
            if (week == "Saturday" && config.Saturday)
                return true;
            if (week == "Sunday" && config.Sunday)
                return true;
            return false;
        }
    }
}
