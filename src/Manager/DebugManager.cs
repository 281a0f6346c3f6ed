/*
 * Collects all diagnostic output in one place. Each message goes to the OnIZBlazorOutput
 * subscribers and to a WPF Paragraph the UI can show as a console, with a colour chosen by the
 * calling method; most kinds are also written to log4net. Console edits run through
 * Application.Current.Dispatcher, so any thread can write. The class also keeps an error count for
 * a badge, capped at 99, and raises ErrorInfoBadgeVisibility whenever the count or the show flag
 * changes. CommandCollectionOutput, FunctionErrorOutput and FunctionInfoOutput read
 * ConfigManager.Instance.Config, so the configuration must be loaded before they run.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using log4net;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalvaTec.Manager
{
    /// <summary>
    /// 调试信息管理类
    /// </summary>
    public class DebugManager : ObservableObject
    {
        /// <summary>
        /// Subscribers receive each message's plain text without the timestamp.
        /// </summary>
        public delegate void OnInfoHandler(string msg);
        /// <summary>
        /// Output and the unlogged branch of CommandCollectionOutput invoke this event directly, so
        /// a handler has to be attached before the first message is written.
        /// </summary>
        public event OnInfoHandler OnIZBlazorOutput;

        /// <summary>
        /// All log4net entries from this class go to the logger named CCServer.
        /// </summary>
        private static readonly log4net.ILog Log = LogManager.GetLogger("CCServer");
        #region 单例

        private static readonly Lazy<DebugManager> _instance = new Lazy<DebugManager>(() =>
        {
            return new DebugManager();
        });

        #endregion

        /// <summary>
        /// 错误信息数
        /// </summary>
        private int errorCount = 0;
        /// <summary>
        /// While false, ErrorOutput keeps the count at zero, so the badge stays collapsed.
        /// </summary>
        private bool isInfoBadgeShow = true;

        /// <summary>
        /// Console contents as Inlines. Each message adds a LineBreak, a timestamp Run and a
        /// coloured message Run, so one message is three inlines; HyperlinkOutput adds a fourth.
        /// </summary>
        private Paragraph consoleParagraph = new Paragraph();
        private string lastInfo;

        public int ErrorCount
        {
            get { return errorCount; }
            set
            {
                SetProperty(ref errorCount, value);
                //还要更一下小红点
                OnPropertyChanged("ErrorInfoBadgeVisibility");
            }
        }

        public string LastInfo
        {
            get { return lastInfo; }
            set { SetProperty(ref lastInfo, value); }
        }


        public Paragraph ConsoleParagraph { get => consoleParagraph; }

        public static DebugManager Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// 错误气泡是否显示
        /// </summary>
        public Visibility ErrorInfoBadgeVisibility
        {
            get
            {
                // Visible only when there is at least one error and the badge is enabled. For
                // example, a count of 3 with the flag off gives Collapsed.
                return ErrorCount > 0 && isInfoBadgeShow ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Turning the badge off also resets the count to zero. Turning it back on does not restore
        /// errors counted earlier.
        /// </summary>
        public void ShowErrorInfoBadge(bool flag)
        {
            isInfoBadgeShow = flag;
            if (!flag)
                ClearInfoBadge();
            OnPropertyChanged("ErrorInfoBadgeVisibility");
        }

        /// <summary>
        /// 最大显示的行数
        /// </summary>
        private const int MaxLines = 2000;

        /// <summary>
        /// 清空调试输出
        /// </summary>
        public void Clear()
        {
            ConsoleParagraph.Inlines.Clear();
            ClearInfoBadge();
        }
        /// <summary>
        /// 清空错误气泡
        /// </summary>
        public void ClearInfoBadge()
        {
            ErrorCount = 0;
        }
        /// <summary>
        /// 错误输出--记录到日志
        /// </summary>
        /// <param name="msg"></param>
        public void LogErrorOutput(string msg)
        {
            Log.Error(msg);
        }
        /// <summary>
        /// 通知输出--黑色
        /// </summary>
        /// <param name="msg"></param>
        public void InfoOutput(string msg)
        {
            Log.Info(msg);
            Output(msg, Brushes.Black);
        }
        /// <summary>
        /// 错误输出--深红
        /// </summary>
        /// <param name="msg"></param>
        public void ErrorOutput(string msg)
        {
            msg = "【错误】" + msg;
            Log.Error(msg);
            // The count stops at 99. From 98 the next error gives 99; from 99 the sum of 100 is
            // clamped back to 99.
            ErrorCount = ErrorCount + 1 >= 100 ? 99 : ErrorCount + 1;
            // With the badge hidden, the increment is discarded, so errors raised while it is
            // hidden are never counted.
            if (!isInfoBadgeShow)
                ErrorCount = 0;
            Output(msg, Brushes.DarkRed);
        }

        /// <summary>
        /// 客户端发送输出--蓝色
        /// </summary>
        /// <param name="msg"></param>
        public void ClientOutput(string msg)
        {
            Output(msg, Brushes.Blue);
        }

        /// <summary>
        /// CommandCollectionModel输出--深石板蓝
        /// </summary>
        /// <param name="msg"></param>
        public void CommandCollectionOutput(string msg)
        {
            // When function-info output is off, these messages skip the console and go only to the
            // log and the event subscribers. When it is on, Output shows them in dark slate blue,
            // but they are not written to the log.
            if (!ConfigManager.Instance.Config.IsOutputFunctionInfo)
            {
                Log.Info(msg);
                OnIZBlazorOutput.Invoke(msg);
                return;
            }
            Output(msg, Brushes.DarkSlateBlue);
        }


        public void FunctionErrorOutput(string msg)
        {
            // Routes through ErrorOutput, so when enabled the message is prefixed, logged and
            // counted toward the badge. Otherwise it is dropped entirely.
            if (ConfigManager.Instance.Config.IsOutputFunctionErrorInfo)
                ErrorOutput(msg);
        }

        public void FunctionInfoOutput(string msg)
        {
            // When disabled, the message reaches neither the log, the console nor the event
            // subscribers.
            if (ConfigManager.Instance.Config.IsOutputFunctionInfo)
                InfoOutput(msg);
        }

        /// <summary>
        /// 可点击跳转输出
        /// </summary>
        /// <param name="msg"></param>
        public void HyperlinkOutput(string msg, string link)
        {
            // The text is appended through Output first, and the link inline is added in a second
            // dispatcher call, so the link is placed after the message text.
            Output(msg, Brushes.Black);
            Application.Current.Dispatcher.Invoke(() =>
            {
                Hyperlink hyperlink = new Hyperlink();
                // new Uri throws for a relative or malformed link, and Dispatcher.Invoke passes
                // that exception on to the caller of HyperlinkOutput.
                hyperlink.NavigateUri = new Uri(link);
                hyperlink.Foreground = Brushes.Blue;
                hyperlink.IsEnabled = true;
                hyperlink.Inlines.Add(link);
                hyperlink.Cursor = Cursors.Hand;
                // The link opens through the MouseDown handler, which passes NavigateUri to
                // Process.Start.
                hyperlink.MouseDown += Hyperlink_MouseDown;
                ConsoleParagraph.Inlines.Add(hyperlink);
            });
        }

        /// <summary>
        /// 输出措施
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="brush"></param>
        private void Output(string msg, Brush brush)
        {
            // Subscribers are called on the caller's thread, before the console is updated.
            OnIZBlazorOutput.Invoke(msg);
            Application.Current.Dispatcher.Invoke(() =>
            {
                // MaxLines counts inlines, about three per message, not messages. Once the count
                // is exceeded, inlines are removed from the front up to the first LineBreak, and
                // then that break too. When the front is already a LineBreak, only that single
                // inline is removed; the next trim then removes the leftover timestamp and message
                // runs together with the following break.
                if (ConsoleParagraph.Inlines.Count > MaxLines)
                {
                    Inline firstInline = ConsoleParagraph.Inlines.FirstInline;
                    while (firstInline != null && !(firstInline is LineBreak))
                    {
                        ConsoleParagraph.Inlines.Remove(firstInline);
                        firstInline = ConsoleParagraph.Inlines.FirstInline;
                    }
                    if (firstInline is LineBreak)
                    {
                        ConsoleParagraph.Inlines.Remove(firstInline);
                    }
                }
                ConsoleParagraph.Inlines.Add(new LineBreak());
                // The millisecond timestamp is its own uncoloured Run, so only the message text
                // takes the brush.
                string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff ");
                ConsoleParagraph.Inlines.Add(new Run(time));
                Run messageRun = new Run(msg);
                messageRun.Foreground = brush;
                ConsoleParagraph.Inlines.Add(messageRun);

                // LastInfo is set inside the dispatcher call, so its change notification is raised
                // on the UI thread.
                LastInfo = time + msg;
            });
        }

        /// <summary>
        /// 鼠标点击超链接跳转方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //具体点击后想要链接的代码
            Process.Start(((Hyperlink)sender).NavigateUri.ToString());
        }
    }
}
