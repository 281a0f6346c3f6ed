/*
 * Carries a client list, a volume model and an UpdateAllClient flag together; List and VolumeModel
 * stay null until assigned.
 */
using Common.Models.Client;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalvaTec.Models.Response
{
    /// <summary>
    /// 客户端设置
    /// </summary>
    public class RCLientStatusModel
    {
        public ObservableCollection<ClientModel> List { get; set; }
        public ClientVolumeModel VolumeModel { get; set; }

        public bool UpdateAllClient { get; set; }
    }
}
