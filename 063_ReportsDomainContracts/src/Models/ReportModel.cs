/*
 * Declares property-only contracts that group report fields by topic: internet package, software,
 * scanning, system data, check results, printing, working directory, exam, station and auditorium.
 * ReportModel is the one concrete class here, and it implements the exam, station and auditorium
 * contracts. Every property is a mutable get/set with no logic, so values are whatever the caller
 * last assigned.
 */
using Kege.Application.Contracts.Models.Software;
using System.Collections.Generic;

namespace Reports.Domain.Contracts.Models
{
    public interface IInternetPackageReportModel
    {
        string FullPackageFileName { get; set; }
        /// <summary>
        /// The load date is held as text, so its format is set by whoever fills it.
        /// </summary>
        string FullPackageLoadDate { get; set; }
    }

    public interface ISoftwareReportModel
    {
        /// <summary>
        /// The list is settable and can be replaced or left null by the caller.
        /// </summary>
        List<SoftwareForReport> Software { get; set; }
    }

    public interface ITestScanningInfoReportModel
    {
        string Scanner { get; set; }
        bool IsScanInAuditorium { get; set; }
    }

    public interface ISystemDataReportModel
    {
        double MemFree { get; set; }
        /// <summary>
        /// Free and total memory are plain doubles, and the contract fixes no unit for them.
        /// </summary>
        double MemTotal { get; set; }
        int Cores { get; set; }
        string OsName { get; set; }
        /// <summary>
        /// The clock speed is text, while Cores is an int.
        /// </summary>
        string CpuGHz { get; set; }
        string ProcessorInfo { get; set; }
    }

    public interface IPassportReportModel
    {
        string QualityDisplay { get; set; }
        string Result { get; set; }
        /// <summary>
        /// This Software is a string, but in ISoftwareReportModel it is a list, so a class
        /// implementing both needs an explicit implementation for at least one.
        /// </summary>
        string Software { get; set; }
        string TechSpecks { get; set; }
        //параметры аудиозаписи
        string QualityMelody { get; set; }
        string QualitySpeak { get; set; }
        string Noise { get; set; }
        string Interop { get; set; }
        string Volume { get; set; }
        string BackGroundMelody { get; set; }
        //доп проверка
        string SaveAnswers { get; set; }
        string SaveAttachments { get; set; }
    }

    public interface IPrintKimInfoReportModel
    {
        string Printer { get; set; }
        string KimPageCount { get; set; }
        string TotalPageCount { get; set; }
    }

    public interface IWorkingDirectoryReportModel
    {
        string WorkingDirectory { get; set; }
    }

    public interface IExamReportModel
    {
        string ModuleType { get; set; }
        string ModuleName { get; set; }
        bool IsReserve { get; set; }
        string SubjectCode { get; set; }
        string SubjectName { get; set; }
        Scheduler.Core.Enums.SubjectType SubjectType { get; set; }
        string ExamDate { get; set; }
        /// <summary>
        /// Nullable, so null (not set) is distinct from false.
        /// </summary>
        bool? IsOvz { get; set; }
    }

    /// <summary>
    /// Implementers must supply every exam field as well as the audio device.
    /// </summary>
    public interface IEquipmentReportModel : IExamReportModel
    {
        string AudioDevice { get; set; }
    }

    public interface IStationReportModel
    {
        string RegionCode { get; set; }
        string MsuCode { get; set; }
        string StationCode { get; set; }
        string PositionNumber { get; set; }
    }

    public interface IAuditoriumReportModel
    {
        string AuditoriumCode { get; set; }
    }

    public class ReportModel : IExamReportModel, IStationReportModel, IAuditoriumReportModel
    {
        public string ModuleType { get; set; }
        public string ModuleName { get; set; }
        public string RegionCode { get; set; }
        public string MsuCode { get; set; }
        public string StationCode { get; set; }
        public string AuditoriumCode { get; set; }
        public string SubjectCode { get; set; }
        public string SubjectName { get; set; }
        public Scheduler.Core.Enums.SubjectType SubjectType { get; set; }
        /// <summary>
        /// BlankSetType, IsEge and CreateDate exist only on the class, so code holding the model
        /// through an interface cannot read them.
        /// </summary>
        public Scheduler.Core.Enums.BlankSetType BlankSetType { get; set; }
        public string ExamDate { get; set; }
        public string PositionNumber { get; set; }    
        public bool IsReserve { get; set; }
        public bool IsEge { get; set; }
        public bool? IsOvz { get; set; }
        public string CreateDate { get; set; }
    }
}
