/*
 * Builds report models. The factory stamps each new model with the current time and with whether
 * the station's exam type is Ege. The builder then fills that one instance through chained Set
 * calls, and GetModel hands it back. Module, station and auditorium values go to members every
 * model has. The other overloads write only when the model implements the matching report
 * interface, so a model lacking it ignores the value, and those overloads accept null. A repeated
 * Set call overwrites what the earlier one wrote.
 */
using ExamManagement.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Software;
using Print.Application.Contracts.Models;
using Reports.Application.Models;
using Reports.Domain.Contracts.Models;
using Scan.Application.Contracts.Models;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Model = Reports.Domain.Contracts.Models.ReportModel;

namespace Reports.Application.Services.ReportModel;

public class ReportModelFactory : IReportModelFactory
{
    private readonly IConfigurationService _configurationService;

    public ReportModelFactory(IConfigurationService configurationService)
    {
        _configurationService = configurationService;
    }

    public IReportModelBuilder<T> CreateModel<T>() where T : Model, new()
    {
        // DateTime.Now is local time; the builder keeps it both as a DateTime in CreateDate and as
        // text in the model.
        return new ReportModelBuilder<T>(DateTime.Now, _configurationService.ExamType == ExamType.Ege);
    }
}

/// <summary>
/// Codes print zero-padded as on the forms (region 00, MSU 000, station 0000, auditorium 0000,
/// position 000, subject 00), the exam date as ddMMyyyy and the creation time as dd.MM.yyyy HH:mm:ss.
/// </summary>
public class ReportModelBuilder<T> : IReportModelBuilder<T> where T : Model, new()
{
    private readonly T _model;

    public ReportModelBuilder(DateTime createDate, bool isEge)
    {
        CreateDate = createDate;
        // The model's CreateDate is text, not a DateTime; for example 9:05:03 in the morning
        // appears as "09:05:03" after the day part.
        _model = new T { CreateDate = $"{createDate:dd.MM.yyyy HH:mm:ss}", IsEge = isEge };
    }

    public DateTime CreateDate { get; }

    public T GetModel() => _model;

    public IReportModelBuilder<T> Set(ExamModule examModule)
    {
        _model.ModuleType = $"{examModule.ModuleType}";
        _model.ModuleName = examModule.ModuleName;
        _model.IsReserve = examModule.IsReserve;
        // Subject code 7 becomes "07"; the exam date is written without separators, day first.
        _model.SubjectCode = $"{examModule.SubjectCode:00}";
        _model.SubjectName = examModule.SubjectName?.ToUpper();
        _model.SubjectType = examModule.SubjectType;
        _model.BlankSetType = examModule.BlankSetType;
        _model.ExamDate = $"{examModule.ExamDate:ddMMyyyy}";
        _model.IsOvz = examModule.IsOvz;
        return this;
    }

    public IReportModelBuilder<T> Set(Station station)
    {
        // Region 5 becomes "05", station 42 becomes "0042", and the position number comes from
        // ComputerNumber, so 3 becomes "003".
        _model.RegionCode = $"{station.RegionCode:00}";
        _model.MsuCode = $"{station.MsuCode:000}";
        _model.StationCode = $"{station.StationCode:0000}";
        _model.PositionNumber = $"{station.ComputerNumber:000}";
        return this;
    }

    public IReportModelBuilder<T> Set(Auditorium auditorium)
    {
        // An auditorium without a code prints as "0000" rather than an empty field.
        _model.AuditoriumCode = $"{auditorium.Code.GetValueOrDefault():0000}";
        return this;
    }

    public IReportModelBuilder<T> Set(InternetPackage internetPackage)
    {
        if (_model is IInternetPackageReportModel m)
        {
            m.FullPackageFileName = internetPackage?.FileName;
            // Without a package, both fields stay null instead of showing a formatted default
            // date.
            m.FullPackageLoadDate = internetPackage == null ? null : $"{internetPackage.LoadDate:dd.MM.yyyy HH:mm}";
        }

        return this;
    }

    public IReportModelBuilder<T> Set(LinuxSystemData systemData)
    {
        if (_model is ISystemDataReportModel m)
        {
            // Missing system data reports zero memory and cores rather than leaving them unset.
            m.MemFree = systemData?.MemFree ?? 0;
            m.MemTotal = systemData?.MemTotal ?? 0;
            m.Cores = systemData?.Cores ?? 0;
            m.OsName = systemData?.OsName;
            // Megahertz are shown as gigahertz with at most two decimals, so 2400 gives "2.4" and
            // 3193 gives "3.19"; with no frequency the field stays null.
            m.CpuGHz = systemData?.CpuMHz == null ? null : $"{systemData.CpuMHz / 1000.0:0.##}";
            m.ProcessorInfo = systemData?.ProcessorInfo;
        }

        return this;
    }

    public IReportModelBuilder<T> Set(Passport passport)
    {
        if (_model is IPassportReportModel m)
        {
            m.QualityDisplay = passport?.QualityDisplay;
            m.Result = passport?.Result;
            m.Software = passport?.Software;
            m.TechSpecks = passport?.TechSpecks;
            m.QualityMelody = passport?.QualityMelody;
            m.QualitySpeak = passport?.QualitySpeak;
            m.Noise = passport?.Noise;
            m.Interop = passport?.Interop;
            m.Volume = passport?.Volume;
            m.BackGroundMelody = passport?.BackGroundMelody;
            m.SaveAnswers = passport?.SaveAnswers;
            m.SaveAttachments = passport?.SaveAttachments;
        }

        return this;
    }

    public IReportModelBuilder<T> Set(List<SoftwareForReport> software)
    {
        if (_model is ISoftwareReportModel m)
        {
            m.Software = software;
        }

        return this;
    }

    public IReportModelBuilder<T> Set(PrintKimInfo testPrint)
    {
        if (_model is IPrintKimInfoReportModel m)
        {
            m.Printer = testPrint?.PrinterName;
            // Both page counts take the same PageCount, and a missing test print or count gives an
            // empty string.
            m.KimPageCount = $"{testPrint?.PageCount}";
            m.TotalPageCount = $"{testPrint?.PageCount}";
        }

        return this;
    }

    public IReportModelBuilder<T> Set(TestScanningInfo testScan)
    {
        if (_model is ITestScanningInfoReportModel m)
        {
            m.Scanner = testScan?.ScannerName;
            // The flag is true whenever any test-scan info is passed, whatever it contains.
            m.IsScanInAuditorium = testScan != null;
        }

        return this;
    }

    public IReportModelBuilder<T> Set(Equipment equipment)
    {
        if (_model is IEquipmentReportModel m)
        {
            // The equipment's name is reported as the audio device.
            m.AudioDevice = equipment?.Name;
        }

        return this;
    }

    public IReportModelBuilder<T> Set(string workingDirectory)
    {
        if (_model is IWorkingDirectoryReportModel m)
        {
            m.WorkingDirectory = workingDirectory;
        }

        return this;
    }
}
