using Newtonsoft.Json;
using System;

namespace Common.Models.Client
{
    /// <summary>
    /// 视频播放器窗口
    /// </summary>
    public class ClientVideoPlayerModel : ICloneable
    {
        public long Id { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// 显示播放控制条
        /// </summary>
        public bool ShowControls { get; set; }

        public object Clone()
        {
            // Deep copy through a JSON round trip; only serialized public properties are carried
            // over.
            return JsonConvert.DeserializeObject<ClientVideoPlayerModel>(JsonConvert.SerializeObject(this));
        }
    }
}
