using AutoMapper;
using Scan.Application.Contracts.Models;
using Scan.Domain.Shared.Entities;
using ScanFile = Scan.Application.Contracts.Models.ScanFile;

namespace Scan.Application.Mappings
{
    /// <summary>
    /// Профиль AutoMapper для преобразования сущностей сканирования работ абитуриентов.
    /// </summary>
    internal class TestScanMappingsProfile : Profile
    {
        /// <summary>
        /// Создает профиль AutoMapper для преобразования сущностей сканирования работ абитуриентов.
        /// </summary>
        public TestScanMappingsProfile()
        {
            CreateProjection<TestScan, TestScanResult>();
            CreateProjection<TestScan, ScanFile>();

            CreateMap<TestScan, TestScanResult>();
            CreateMap<TestScanning, TestScanningInfo>();
        }
    }
}
