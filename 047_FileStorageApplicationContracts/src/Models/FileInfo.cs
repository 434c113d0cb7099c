/*
 * Data shape of a stored file, which the mapping profile converts to and from the domain Files
 * entity.
 */
using System;

namespace FileStorage.Application.Contracts.Models
{
    public class FileInfo
    {
        public int Id { get; set; }
        public byte[] Data { get; set; }
        public string FileName { get; set; }
        public DateTime CreateDate { get; set; }
        public string Md5 { get; set; }
    }
}
