using Common.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Common
{
    /// <summary>
    /// 公共方法：路径、编码转换、校验与报文封装
    /// </summary>
    public static class Helper
    {
        #region 路径

        /// <summary>
        /// 本机编号，由机器名与第一块网卡的 MAC 计算
        /// </summary>
        public static string MachineNumber => machineNumber.Value;

        /// <summary>
        /// Computed once on first read, so later network changes do not alter the number for this
        /// process.
        /// </summary>
        private static readonly Lazy<string> machineNumber = new Lazy<string>(MakeMachineNumber);

        /// <summary>
        /// 本机的 Web 接口地址
        /// </summary>
        public static string WebApiUrl => "http://127.0.0.1:5000";

        /// <summary>
        /// 本机的 SignalR 地址
        /// </summary>
        public static string HubUrl => WebApiUrl + "/hub";

        /// <summary>
        /// www 目录版本，大于配置中的版本时更新
        /// </summary>
        public static int wwwVer => 2;

        /// <summary>
        /// 程序数据目录，不存在时创建
        /// </summary>
        public static string AppDataPath(string appName)
        {
            // Every path property below calls this, so each read creates the folder if it is
            // missing.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + appName;
            Directory.CreateDirectory(path);
            return path;
        }

        public static string wwwPath => AppDataPath("ZalvaTec") + "\\www";

        /// <summary>
        /// 媒体资源目录
        /// </summary>
        public static string ResourcesPath => wwwPath + "\\resources";

        public static string ConfigPath => AppDataPath("ZalvaTec");

        public static string ServerBackupPath => AppDataPath("ZalvaTec") + "\\Backup";

        /// <summary>
        /// 插件目录
        /// </summary>
        public static string ExPath => AppDomain.CurrentDomain.BaseDirectory + "Extension";

        private static string MakeMachineNumber()
        {
            // Loopback and interfaces with an empty address are skipped, and the first remaining
            // one is used; with none, only the machine name is hashed.
            string mac = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault(s => s.Length > 0) ?? "";
            using (var md5 = MD5.Create())
            {
                // The 16-byte MD5 hash gives 32 uppercase hex characters.
                return ByteToHexStr(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + mac)));
            }
        }

        #endregion

        #region 编码

        public static string ToBase64(string s)
        {
            // null is encoded the same way as an empty string.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? ""));
        }

        /// <summary>
        /// 空或 null 返回 ""
        /// </summary>
        public static string FromBase64(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // Throws FormatException for text that is not valid Base64.
            return Encoding.UTF8.GetString(Convert.FromBase64String(s));
        }

        /// <summary>
        /// 备注的显示文本
        /// </summary>
        public static string HasMemo(string memo)
        {
            string s = FromBase64(memo);
            // The memo is stored as Base64, so it is decoded before the empty check.
            return s == "" ? "无备注" : s;
        }

        /// <summary>
        /// 字节转连续的 16 进制字符串，如 {0x0D,0x0A} -> "0D0A"
        /// </summary>
        public static string ByteToHexStr(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 16 进制字符串转字节，忽略空格，如 "0d" -> {0x0D}
        /// </summary>
        public static byte[] HexStrToByte(string hex)
        {
            // null input throws here.
            hex = hex.Replace(" ", "");
            // Odd length rounds up: "ABC" gives 2 bytes, 0xAB and 0x0C from the lone last digit.
            byte[] bytes = new byte[(hex.Length + 1) / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // A non-hex character throws FormatException.
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, Math.Min(2, hex.Length - i * 2)), 16);
            }
            return bytes;
        }

        #endregion

        #region 校验

        public static bool IsValidIp(string ip)
        {
            return ip != null && Regex.IsMatch(ip, @"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
        }

        /// <summary>
        /// 支持 00-00-00-00-00-00 与 00:00:00:00:00:00
        /// </summary>
        public static bool IsValidMac(string mac)
        {
            // The backreference forces one separator throughout, so a mix of "-" and ":" fails.
            return mac != null && Regex.IsMatch(mac, @"^[0-9A-Fa-f]{2}([-:])[0-9A-Fa-f]{2}(\1[0-9A-Fa-f]{2}){4}$");
        }

        public static bool IsValidPort(int port)
        {
            // Port 0 is rejected.
            return port > 0 && port <= 65535;
        }

        /// <summary>
        /// MAC 字符串转 6 字节
        /// </summary>
        public static byte[] FormatMac(string mac)
        {
            // Gives one byte per group, so the length follows the input; a non-hex group throws
            // FormatException.
            return mac.Split('-', ':').Select(s => Convert.ToByte(s, 16)).ToArray();
        }

        #endregion

        /// <summary>
        /// 定时指令今天（week = DayOfWeek.ToString()）是否执行
        /// </summary>
        public static bool IsCanTimingRun(string week, CommandCollectionModel cm)
        {
            // Matches English day names only, as DayOfWeek.ToString() returns them; any other text
            // returns false.
            switch (week)
            {
                case "Monday": return cm.Monday;
                case "Tuesday": return cm.Tuesday;
                case "Wednesday": return cm.Wednesday;
                case "Thursday": return cm.Thursday;
                case "Friday": return cm.Friday;
                case "Saturday": return cm.Saturday;
                case "Sunday": return cm.Sunday;
                default: return false;
            }
        }

        /// <summary>
        /// 报文：4 字节 key + 4 字节正文长度（大端）+ 正文（JSON 的 Base64）
        /// </summary>
        public static byte[] MakeHeader8ByteData(string key, object obj)
        {
            string json = JsonConvert.SerializeObject(obj);
            // The body is ASCII Base64 of UTF-8 JSON, so its length is always a multiple of 4.
            byte[] body = Encoding.ASCII.GetBytes(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)));
            byte[] data = new byte[8 + body.Length];
            // Only the first 4 characters of the key are written; a key shorter than 4 throws
            // ArgumentOutOfRangeException.
            Encoding.ASCII.GetBytes(key, 0, 4, data, 0);
            // Big-endian length: a 300-byte body gives 00 00 01 2C.
            data[4] = (byte)(body.Length >> 24);
            data[5] = (byte)(body.Length >> 16);
            data[6] = (byte)(body.Length >> 8);
            data[7] = (byte)body.Length;
            Array.Copy(body, 0, data, 8, body.Length);
            return data;
        }
    }
}
