/*
 * Drives the activation window by showing the machine number, copying text to the clipboard, and
 * on save checking the entered serial number before trying a local activation through the shared
 * managers. The save and cancel commands come from the base class, which routes them to the
 * virtual handlers overridden here.
 */
using CommunityToolkit.Mvvm.Input;
using ZalvaTec.Manager;
using ZalvaTec.Models;
using System.Windows;
using System.Windows.Input;

namespace ZalvaTec.ViewModels
{
    public class ActiveViewModel : BaseViewModel
    {

        public ICommand CopyCommand { get; }

        private string sn;
        public string SN
        {
            get { return sn; }
            set { SetProperty(ref sn, value); }
        }

        private string code;
        public string Code
        {
            get { return code; }
            set { SetProperty(ref code, value); }
        }




        #region 方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public ActiveViewModel()
        {
            // The command's parameter is the text to copy, so one command can serve any bound
            // field.
            CopyCommand = new RelayCommand<string>(OnCopyCommand);

            Code = Common.Helper.MachineNumber;
        }

        /// <summary>
        /// 复制序列号和机器码
        /// </summary>
        /// <param name="str"></param>
        private void OnCopyCommand(string str)
        {
            Clipboard.SetText(str);

            MessageBox.Show("已复制到剪贴板", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Save保存
        /// </summary>
        public override void OnSaveCommand(Window window)
        {
            // Rejects early only when the lookup yields a TrialModel marked invalid; any other
            // result, including null or a non-TrialModel, falls through to local activation.
            if (ZalvaTec.Manager.ProjectManager.Instance.GetTrialSerialNumber(SN) is TrialModel tm && tm.Valid == false)
            {
                MessageBox.Show("激活失败：序列号无效");
                return;
            }

            // On success the window closes; on failure the stored serial number is removed before
            // the error message is shown, so a rejected number is not kept.
            if (ActiveManager.Instance.LocalActive(SN))
            {
                // 关闭此窗体
                window.Close();
            }
            else
            {
                // 激活失败，移除激活码
                RegManager.SerialNumberRemove();
                MessageBox.Show("激活失败：序列号错误");
            }
        }

        #endregion
    }
}
