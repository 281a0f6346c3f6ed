using System.ComponentModel.DataAnnotations;

namespace Common.Attributes
{
    /// <summary>
    /// 延时校验（秒，不小于0）
    /// </summary>
    public class DelayAttribute : ValidationAttribute
    {
        public DelayAttribute() : base("【{0}】延时不能小于0")
        {
        }

        public override bool IsValid(object value)
        {
            // Anything but a boxed float fails, including null and double; zero passes.
            return value is float delay && delay >= 0;
        }
    }
}
