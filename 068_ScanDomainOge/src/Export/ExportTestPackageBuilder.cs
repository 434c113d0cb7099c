/*
 * Builds a blank-test export package. Each scan is decoded, converted to TIFF and written to a
 * temporary directory, which is then compressed into a zip in the target directory. The zip's
 * bytes are wrapped, unencrypted, in a DataPackage stamped with exam and auditorium details and
 * serialized to a ".bnk" file. The zip and package names come from the same prefix and timestamp.
 */
using System.IO.Compression;
using AutoMapper;
using ExamManagement.Domain.Shared.Services;
using Kim.Common.Infrastructure.Enums;
using Kim.Serializer.Serializer;

using Microsoft.Extensions.Logging;

using Scan.Domain.Shared.Contracts.ProcessImage;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models.Export;

using Shared.Domain.Contracts;

using Crypto.Application.Contracts.Services;
using Data.Transfer.Enities;



namespace Scan.Domain.Oge.Export
{
    internal class ExportTestPackageBuilder : ExportPackageBuilder, Scan.Domain.Shared.Contracts.Export.IExportTestPackageBuilder
    {
        private readonly IZipHelper _zipHelper;

        public ExportTestPackageBuilder(IImageService imgService, ICertificatePackageService certificatePackageService, IBSerializer serializer, IDataPackageSerialiser dataPackageSerializer,  ICryptoService cryptoService, IZipHelper zipHelper, IMapper mapper, ILogger<ExportPackageBuilder> logger)
            : base(imgService, certificatePackageService, serializer, dataPackageSerializer, cryptoService, mapper, logger)
        {
            _zipHelper = zipHelper;
        }

        public override void Build(string path)
        {
            // Captured once and passed to both name computations, so the ".zip" and ".bnk" names
            // differ only in extension.
            var createDate = DateTime.Now;
            var prefix = "BLANK_TEST";
            var zipDataPath = SaveImagesToZip(createDate, prefix, path);

            var package = new DataPackage
            {
                File = TypeFile.BlankTest,
                ExamType = ExamInfo.ExamType,
                SubjectName = ExamInfo.SubjectName,
                SubjectCode = ExamInfo.SubjectCode,
                ExamDate = $"{ExamInfo.ExamDate:dd.MM.yyyy}",
                MsuCode = ExamInfo.MsuCode,
                RegionCode = ExamInfo.RegionCode,
                StationCode = ExamInfo.StationCode,
                CreateDate = DateTime.Now,
                Auditorium = new List<AuditoryPackageBase> { new AuditoryPackage { AuditoryCode = Auditorium.AuditoriumCode } },
            };

            // The whole zip is read into memory. The zip file itself stays in the target
            // directory, since only the temporary TIFF directory is deleted.
            var data = System.IO.File.ReadAllBytes(zipDataPath);

            package.DataPackageItem = new List<Data.Transfer.Enities.DataPackageItem>
            {
                 new Data.Transfer.Enities.DataPackageItem
                 {
                     // The payload is marked as zipped and unencrypted.
                     Data = data,
                     IsZip = true,
                     WithEncryption = false
                 }
            };

            var packagePath = Path.Combine(GetTargetDir(path), GetPackageFileName(createDate, prefix, ".bnk"));

            // FileMode.Create overwrites any existing package with the same name. The stream is
            // disposed after serialization.
            using var fileStream = new FileStream(path: packagePath, FileMode.Create, FileAccess.ReadWrite);

            DataPackageSerializer.Serialize(package, fileStream);
        }

        protected override string GetPackageFileName(DateTime createDateTime, string prefix, string ext)
        {
            // The auditorium segment is dropped only for reserve exams outside OgeMainSocial.
            // Otherwise it becomes "_" plus the auditorium name.
            var auditoryName = (ExamInfo.ModuleType != ExamManagement.Domain.Shared.Enums.ModuleType.OgeMainSocial && ExamInfo.IsReserve) ? string.Empty : "_" + GetAuditoriumName();

            // Numeric fields are zero-padded; for example, region 5 becomes "05" and station 12
            // becomes "0012". Substring(0, 3) throws if the subject name is shorter than three
            // characters.
            return $"{prefix}_{ExamTypeToString(ExamInfo.ExamType)}_{ExamInfo.RegionCode:00}_{ExamInfo.StationCode:0000}_{ExamInfo.ExamDate:yyyyMMdd}_{ExamInfo.SubjectCode:00}-{ExamInfo.SubjectName.Substring(0, 3).ToUpper()}_AC01_RC{Auditorium.FullWorkCount:00}{auditoryName}_{ExamInfo.ComputerNumber:000}{(ExamInfo.IsReserve ? "_Резерв" : string.Empty)}_{createDateTime:yyyyMMdd_HHmmss}{ext}";
        }

        protected override string GenerateScanFileName(int order, ScanMetadata scanMetadata, string fileExt)
        {
            var auditoriumName = GetAuditoriumName();
            // The order is padded to three digits, so 7 becomes "007".
            var fileName = $"{ExamTypeToString(ExamInfo.ExamType)}_{ExamInfo.StationCode:0000}_{auditoriumName}_{ExamInfo.ExamDate:ddMMyyyy}_{ExamInfo.SubjectCode:00}_{order:000}{fileExt}";

            return fileName;
        }

        private string SaveImagesToZip(DateTime createDateTime, string prefix, string path)
        {
            // A GUID-named folder keeps concurrent builds from sharing TIFF files.
            var zipDirPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}");

            if (!Directory.Exists(zipDirPath))
                Directory.CreateDirectory(zipDirPath);

            try
            {

            // Files are numbered by 1-based position in this ordering, not by the Order value. For
            // example, Orders 2, 5 and 9 yield 001, 002 and 003.
            var orderedScans = Scans.OrderBy(s => s.Order);
            var order = 0;

            foreach (var syncItem in orderedScans)
            {
                order++;

                var fileName = GenerateScanFileName(order, syncItem, ".tiff");

                var tiffData = DecodeImage(syncItem.ScanFile.Data, syncItem.ScanSessionId);

                // The async conversion is waited on synchronously, blocking this thread.
                var result = ImgService.ConvertToTiffAsync(tiffData).GetAwaiter().GetResult();

                System.IO.File.WriteAllBytes(Path.Combine(zipDirPath, fileName), result);
            }

            var zipDataPath = Path.Combine(GetTargetDir(path), GetPackageFileName(createDateTime, prefix, ".zip"));

            _zipHelper.CompressDirectory(zipDirPath, zipDataPath, null);

            return zipDataPath;
            }
            finally
            {
                // Runs whether or not conversion or compression throws. It removes the temporary
                // TIFFs recursively.
                Directory.Delete(zipDirPath, true);
            }
        }
    }
}
