/*
 * Describes a file by name, size and last-modified time; data contract serialization writes them
 * as name, size and lastModified.
 */
using System;
using System.Runtime.Serialization;

namespace ZalvaTec.Models
{
    [DataContract]
    public class FileInfoModel
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "lastModified")]
        public DateTime LastModified { get; set; }
    }
}
