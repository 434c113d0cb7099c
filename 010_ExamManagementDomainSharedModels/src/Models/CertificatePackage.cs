using System;
using System.Collections.Generic;

namespace ExamManagement.Domain.Shared.Models
{
    /// <summary>
    /// A parsed certificate package: the certificates (DER bytes) with the package's details.
    /// </summary>
    public class CertificatePackage : List<byte[]>
    {
        public int RegionCode { get; set; }
        public DateTime PackageDateTime { get; set; }
        public string Md5 { get; set; }
        public string FileName { get; set; }
    }
}
