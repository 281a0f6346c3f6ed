/*
 * Decides and publishes the activation level of the running program from an encrypted serial
 * number. A serial is AES-encrypted, Base64-encoded text. LocalActive decrypts it and picks the
 * unlimited, Basic, Pro or trial state, saves accepted serials through RegManager and keeps trial
 * records through ProjectManager. Each path that settles a state sets the private activeState,
 * raises OnActiveResponse and updates the bindable ActiveStateDesc text. Actived builds and
 * applies a serial for this machine, OnlineAcitved marks an online activation, and Deactived
 * returns everything to NotActive.
 */
using Common;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalvaTec.Models;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalvaTec.Manager
{
    public class ActiveManager : ObservableObject
    {
        /// <summary>
        /// Starts as the not-activated text, matching activeState's default value of NotActive (0).
        /// </summary>
        private string activeStateDesc = "未激活";
        public delegate void OnHandler(ActiveStateType activeState, string serialNumber);

        /// <summary>
        /// Raised with the new state and the serial involved; the online and deactivation paths
        /// pass an empty string, and the empty-input path of LocalActive passes the null or empty
        /// value it received.
        /// </summary>
        public event OnHandler OnActiveResponse;
        public string ActiveStateDesc
        {
            get => activeStateDesc;
            set => SetProperty(ref activeStateDesc, value);
        }

        public enum ActiveStateType
        {
            NotActive = 0,
            Actived = 1,
            Trial = 2,
            OnlineActive=3,
            Basic=4,
            Pro=5,
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the single instance on the first read of
        /// Instance, even when several threads read it at once.
        /// </summary>
        private static readonly Lazy<ActiveManager> _instance = new Lazy<ActiveManager>(() => new ActiveManager());
        public static ActiveManager Instance { get { return _instance.Value; } }
        private ActiveStateType activeState;
        public ActiveStateType ActiveState => activeState;

        /// <summary>
        /// 代表在正常注册的情况
        /// </summary>
        public void OnlineAcitved()
        {
            // Only the unlimited Actived state is kept; any other state, including Trial, Basic
            // and Pro, is replaced by OnlineActive.
            if (activeState != ActiveStateType.Actived)
            {
                activeState = ActiveStateType.OnlineActive;
                ActiveStateDesc = "在线激活";
                OnActiveResponse(activeState, string.Empty);
            }
        }

        /// <summary>
        /// 离线
        /// </summary>
        public void Deactived()
        {
            // The stored serial is removed first, then the state is reset and the event raised,
            // and the description changes last, so handlers already see NotActive while
            // ActiveStateDesc still shows the previous text.
            RegManager.SerialNumberRemove();
            activeState = ActiveStateType.NotActive;
            OnActiveResponse(activeState, string.Empty);
            ActiveStateDesc = "未激活";
        }

        /// <summary>
        /// 在点击输入序列号时或者在软启动时
        /// </summary>
        public void Actived()
        {
            // The machine number is encrypted into a serial, stored, then checked by LocalActive;
            // when the decrypted text equals ProjectManager.Instance.MachineNumber, LocalActive
            // takes the unlimited branch and saves the serial a second time.
            var encryptStr = Encrypt(Helper.MachineNumber);
            RegManager.SerialNumberSave(encryptStr);
            LocalActive(encryptStr);
        }

        /// <summary>
        /// Returns true when the serial yields an accepted state. Every false return leaves
        /// activeState at NotActive, either set directly for null or empty input or through
        /// Deactived.
        /// </summary>
        public bool LocalActive(string serialNumber)
        {
            if (serialNumber == null || serialNumber == "")
            {
                activeState = ActiveStateType.NotActive;
                OnActiveResponse(activeState, serialNumber);
                ActiveStateDesc = "未激活";
                return false;
            }

            try
            {
                // Decrypt throws on text that is not Base64 or that fails to decrypt; the catch at
                // the end turns any such exception into Deactived.
                var decryptStr = Decrypt(serialNumber);
                if (ProjectManager.Instance.MachineNumber == decryptStr)
                {
                    activeState = ActiveStateType.Actived;
                    OnActiveResponse(activeState, serialNumber);
                    RegManager.SerialNumberSave(serialNumber);
                    ActiveStateDesc = "无限制版";
                    return true;
                }
                else
                {
                    // Plain text other than the bare machine number is '#'-separated: field 0 is a
                    // machine number, field 1 an edition word or the start date as yyyyMMdd, field
                    // 3 the end date and field 4 the trial length in days; field 2 is not read.
                    // Too few fields make the indexing throw, which ends in the catch.
                    var contents = decryptStr.Split('#');
                    var machineNumber = contents[0];
                    var dateStrOrVer = contents[1];

                    // Field 1 alone selects Basic or Pro, and both return before any date or
                    // machine-number check.
                    if(dateStrOrVer== "Basic")
                    {
                        activeState = ActiveStateType.Basic;
                        ActiveStateDesc = "基础版";
                        RegManager.SerialNumberSave(serialNumber);
                        OnActiveResponse(activeState, serialNumber);
                        return true;
                    }
                    else if(dateStrOrVer == "Pro")
                    {
                        activeState = ActiveStateType.Pro;
                        ActiveStateDesc = "专业版";
                        RegManager.SerialNumberSave(serialNumber);
                        OnActiveResponse(activeState, serialNumber);
                        return true;
                    }

                    // Set before validation; each failing branch below goes through Deactived,
                    // which resets it to NotActive.
                    activeState = ActiveStateType.Trial;

                    // Field 1 is read again here as the start date; ParseExact throws unless it is
                    // eight digits forming a valid date in yyyyMMdd.
                    var startDateStr = contents[1];
                    DateTime startDate = DateTime.ParseExact(startDateStr, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    var endDateStr = contents[3];
                    DateTime endDate = DateTime.ParseExact(endDateStr, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    var daysStr = contents[4];

                    // A serial seen for the first time gets a valid record whose Days comes from
                    // field 4. A known serial whose record is marked invalid is refused at once.
                    var snModel = ProjectManager.Instance.GetTrialSerialNumber(serialNumber);
                    if (snModel == null)
                    {
                        snModel = new TrialModel
                        {
                            SerialNumber = serialNumber,
                            Valid = true,
                            Days = int.Parse(daysStr)
                        };
                        ProjectManager.Instance.AddTrialSerialNumber(snModel);
                    }
                    else
                    {
                        if (!snModel.Valid)
                        {
                            Deactived();
                            return false;
                        }
                    }

                    if (machineNumber == ProjectManager.Instance.MachineNumber)
                    {
                        var currentDate = DateTime.Now;
                        // TimeSpan.Days truncates toward zero, so an end date 12 days and 20 hours
                        // ahead gives 12.
                        TimeSpan ts = endDate - currentDate;
                        System.Console.WriteLine(string.Format("开始日期:{0} 今天日期:{1} 最后日期:{2} 剩余天数:{3}/{4}", startDateStr, currentDate, endDateStr, ts.Days, snModel.Days));//未过期时剩余天数
                        // Accepted only from the start date up to, but not including, the end
                        // date, and only when the whole days left do not exceed the recorded Days.
                        // With Days 30, 12 days left passes and 31 days left fails.
                        if (currentDate >= startDate && currentDate < endDate && ts.Days <= snModel.Days)
                        {
                            // Passes the serial, true and the current remaining days to
                            // UpdateTrialSerialNumber; the failure branch below passes false and
                            // -1 instead.
                            ProjectManager.Instance.UpdateTrialSerialNumber(serialNumber, true, ts.Days);

                            OnActiveResponse(activeState, serialNumber);
                            ActiveStateDesc = $"试用版";
                            RegManager.SerialNumberSave(serialNumber);
                            return true;
                        }
                        else
                        {
                            ProjectManager.Instance.UpdateTrialSerialNumber(serialNumber, false, -1);
                            Deactived();
                        }
                    }
                    else
                    {
                        Deactived();
                    }
                }
            }
            catch
            {
                // Any exception from decoding, splitting, date or number parsing, or the trial
                // bookkeeping lands here and deactivates.
                Deactived();
            }

            // Reached only after one of the Deactived calls above.
            return false;
        }

        /// <summary>
        /// Encrypt and Decrypt use the same key, ECB mode and PKCS7 padding, so Decrypt(Encrypt(s))
        /// returns s. Padding fills whole 16-byte blocks: a 10-byte input gives 16 bytes of
        /// ciphertext and 24 Base64 characters, while a 16-byte input gives 32 bytes.
        /// </summary>
        public string Encrypt(string encryptStr)
        {
            string encrypt;
            byte[] myKey = System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_AES_KEY_32_BYTES_000");
            byte[] source = System.Text.Encoding.UTF8.GetBytes(encryptStr);
            using (Aes aes = Aes.Create())
            {
                aes.Key = myKey;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                var _bytes = aes.CreateEncryptor(aes.Key, aes.IV).TransformFinalBlock(source, 0, source.Length);
                encrypt = System.Convert.ToBase64String(_bytes, 0, _bytes.Length);
            }
            return encrypt;
        }

        public string Decrypt(string decryptStr)
        {
            byte[] myKey = System.Text.Encoding.UTF8.GetBytes("PLACEHOLDER_AES_KEY_32_BYTES_000");
            // FromBase64String throws FormatException on text that is not Base64. Data encrypted
            // under another key or damaged data normally fails the padding check and throws
            // CryptographicException.
            byte[] source = System.Convert.FromBase64String(decryptStr);
            using (Aes aes = Aes.Create())
            {
                aes.Key = myKey;
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                var _bytes = aes.CreateDecryptor(aes.Key, aes.IV).TransformFinalBlock(source, 0, source.Length);
                string decrypt = Encoding.UTF8.GetString(_bytes);
                return decrypt;
            }
        }
    }
}
