using Common.Models.Function;
using Common.Models.UI.Commponent;

namespace Common.Interface
{
    /// <summary>
    /// 插件接口，程序按名称查找并以反射调用以下成员；可选成员：List&lt;RSwitchStatusModel&gt; GetStatus()
    /// </summary>
    public interface IExtension
    {
        /// <summary>
        /// Keep every member name and signature unchanged, because the program finds these members
        /// by name through reflection rather than through the interface.
        /// </summary>
        event OutputEventHandler OnOutput;
        event AddFuncHandler OnAddFunc;
        event UpdateFuncHandler OnUpdateFunc;
        event AddUIHandler OnAddUI;
        event UpdateUIHandler OnUpdateUI;
        event SendToSerialHandler OnSendToSerial;
        event SendToPadHandler OnSendToPad;

        /// <summary>
        /// 执行功能
        /// </summary>
        void RunFunc(FunctionExtensionModel model, string commandCollectionName);

        /// <summary>
        /// 执行 Pad 发来的界面指令，args[1] 为插件类型全名
        /// </summary>
        void RunUIFunc(string[] args);

        string GetFuncName();

        bool ShowUIMenu();

        string GetFuncTarget(FunctionExtensionModel model);

        string GetFuncDesc(FunctionExtensionModel model);

        string GetDesc();

        void AddUI();

        void EditUI(UIComponentSwitchButtonModel model);

        void AddFunc();

        void EditFunc(FunctionExtensionModel model);

        void ShowMainView();
    }
}
