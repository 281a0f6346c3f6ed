using System.ComponentModel.DataAnnotations;

namespace Common.Attributes
{
    /// <summary>
    /// 端口校验（1-65535）
    /// </summary>
    public class PortAttribute : ValidationAttribute
    {
        public PortAttribute() : base("【{0}】端口范围为1-65535")
        {
        }

        public override bool IsValid(object value)
        {
            // A boxed non-int, such as long, uint or null, always fails.
            return value is int port && Helper.IsValidPort(port);
        }
    }
}
