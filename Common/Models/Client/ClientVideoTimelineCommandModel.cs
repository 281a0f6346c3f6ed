using System;

namespace Common.Models.Client
{
    /// <summary>
    /// 视频时间轴事件
    /// </summary>
    public class ClientVideoTimelineCommandModel
    {
        /// <summary>
        /// 时间点（时:分:秒）
        /// </summary>
        public DateTime VTime { get; set; }
    }
}
