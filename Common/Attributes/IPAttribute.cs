using System.ComponentModel.DataAnnotations;

namespace Common.Attributes
{
    /// <summary>
    /// IPv4 地址校验
    /// </summary>
    public class IPAttribute : ValidationAttribute
    {
        public IPAttribute() : base("【{0}】不是有效的IP地址")
        {
        }

        public override bool IsValid(object value)
        {
            // A non-string value becomes null and fails, so only dotted IPv4 text passes.
            return Helper.IsValidIp(value as string);
        }
    }
}
