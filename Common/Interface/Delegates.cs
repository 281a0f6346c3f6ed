using Common.Models.Function;
using Common.Models.UI.Commponent;

namespace Common.Interface
{
    /// <summary>
    /// 插件输出信息
    /// </summary>
    public delegate void OutputEventHandler(string message, bool isError);

    /// <summary>
    /// 插件新增功能到当前指令集
    /// </summary>
    public delegate void AddFuncHandler(FunctionExtensionModel model);

    /// <summary>
    /// 插件修改当前指令集中的功能
    /// </summary>
    public delegate void UpdateFuncHandler(FunctionExtensionModel model);

    /// <summary>
    /// 插件新增界面组件
    /// </summary>
    public delegate void AddUIHandler(UIComponentSwitchButtonModel model);

    /// <summary>
    /// 插件修改界面组件
    /// </summary>
    public delegate void UpdateUIHandler(UIComponentSwitchButtonModel model);

    /// <summary>
    /// 插件经主机串口发送
    /// </summary>
    public delegate void SendToSerialHandler(string ip, string serial, string content, bool isHex, string msg);

    /// <summary>
    /// 插件向 Pad 发送开关状态
    /// </summary>
    public delegate void SendToPadHandler(string fullname, string ip, string status, bool connected);
}
