/*
 * Holds a list of CommandCollectionModel entries under a byte-array Name, an Id and a WPF
 * Visibility. Name, Id and IsVisibility raise change notifications; CommandList is a plain
 * property whose collection raises its own change events.
 */
using Common.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;

namespace ZalvaTec.Models
{
    public class GroupModel : ObservableObject,ICloneable
    {
        private byte[] name;

        public ObservableCollection<CommandCollectionModel> CommandList { get; set; } = new ObservableCollection<CommandCollectionModel>();
        public byte[] Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private long groupId;

        public long Id
        {
            get => groupId;
            set => SetProperty(ref groupId, value);
        }

        private System.Windows.Visibility isVisibility;
        public System.Windows.Visibility IsVisibility
        {
            get => isVisibility;
            set => SetProperty(ref isVisibility, value);
        }

        /// <summary>
        /// MemberwiseClone shares CommandList and the Name array with the original, so editing
        /// either through the copy also changes the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
