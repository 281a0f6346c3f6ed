/*
 * Keeps per-user registry values under HKEY_CURRENT_USER: a Run entry for starting at logon, and
 * under Software plus RegName both the last project file path and a serial number. Each method
 * opens the key, reads or writes one value, and closes it. ProjectManager stores the path after a
 * successful load and reads it back as the target for Save.
 */
using Common.Models;
using Microsoft.Win32;
using System.Windows;

namespace ZalvaTec.Manager
{
    public class RegManager
    {
        static readonly string RegName = "ZalvaTec";
        static readonly string RegAutoOpenFileName = "FileName";

        //取消开机自启动
        public static void AutoRunRemove()
        {
            // CreateSubKey opens the key with write access, creating it if it is missing.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
            // The false argument makes removal succeed quietly when the value is absent.
            key.DeleteValue("ZalvaTecAutoRun", false);
            key.Close();
        }

        //开机自启动
        public static void AutoRun(string path)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
            key.SetValue("ZalvaTecAutoRun", path);
            key.Close();
        }

        //存储文件路径
        public static void ProjectFilePathSave(string fileName)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\\" + RegName);
            key.SetValue(RegAutoOpenFileName, fileName);
            key.Close();
        }

        //获取上一次打开的文件路径
        public static string ProjectFilePath()
        {
            // OpenSubKey opens the key read-only and returns null when the key does not exist,
            // which ends in a null return.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\\" + RegName);

            if (key != null)
            {
                foreach (string vname in key.GetValueNames())
                {
                    if (vname == RegAutoOpenFileName)
                    {
                        string ret = key.GetValue(RegAutoOpenFileName).ToString();
                        key.Close();
                        return ret;
                    }
                }

                key.Close();
            }

            return null;
        }
        public static void SerialNumberSave(string sn)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\\" + RegName);
            key.SetValue("SerialNumber", sn);
            key.Close();
        }

        public static void SerialNumberRemove()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\\" + RegName);
            // Sets an empty string rather than deleting the value, so SerialNumber() then returns
            // "" and not null.
            key.SetValue("SerialNumber", "");
            key.Close();
        }

        public static string SerialNumber()
        {

            // Uses CreateSubKey, so reading creates the key if it is missing. Null comes back only
            // when the SerialNumber value is absent.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\\" + RegName);

            if (key != null)
            {
                foreach (string vname in key.GetValueNames())
                {
                    if (vname == "SerialNumber")
                    {
                        return key.GetValue("SerialNumber").ToString();
                    }
                }

                key.Close();
            }

            return null;

        }
    }

}
