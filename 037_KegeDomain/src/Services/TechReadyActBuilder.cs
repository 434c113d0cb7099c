/*
 * Assembles an ActKegeReport from parts supplied through fluent setters. Each setter stores its
 * value and returns the builder, so calls chain in any order, and a repeated call overwrites the
 * earlier value. Build copies everything into a new report. It requires AddExamInfo and
 * AddInternetPackageInfo to have been called first, because it dereferences those two with the
 * null-forgiving operator. The other values, if never set, reach the report as null.
 */
using Kege.Domain.Shared.Models.Export;
using Kege.Domain.Shared.Services;

using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Enums;
using Kim.ProtocolEntities.Items;

namespace Kege.Domain.Services;

internal class TechReadyActBuilder : ITechReadyActBuilder
{
    /// <summary>
    /// Every field stays null until its setter runs, and Build reads them without resetting them.
    /// </summary>
    private string? _appVersion;
    private CertificateInfo? _certInfo;
    private ComputerInfo? _computerInfo;
    private string? _computerUniqueHash;
    private string? _computerUniqueValue;
    private ExamInfo? _examInfo;
    private InternetPackageInfo? _ipInfo;
    private CertPackageInfo? _certPackageInfo;
    private List<RegisteredSoftware>? _registeredSoftwares;
    private Passport? _passport;

    public ITechReadyActBuilder AddAppVersion(string appVersion)
    {
        _appVersion = appVersion;
        return this;
    }

    public ITechReadyActBuilder AddExamInfo(ExamInfo examInfo)
    {
        _examInfo = examInfo;
        return this;
    }
    
    public ITechReadyActBuilder AddComputerInfo(ComputerInfo computerInfo)
    {
        _computerInfo = computerInfo;
        return this;
    }
    
    public ITechReadyActBuilder AddComputerUniqueHash(string computerUniqueHash)
    {
        _computerUniqueHash = computerUniqueHash;
        return this;
    }
    
    public ITechReadyActBuilder AddComputerUniqueValue(string computerUniqueHashValue)
    {
        _computerUniqueValue = computerUniqueHashValue;
        return this;
    }

    public ITechReadyActBuilder AddCertificateInfo(CertificateInfo certificateInfo)
    {
        _certInfo = certificateInfo;
        return this;
    }

    public ITechReadyActBuilder AddInternetPackageInfo(InternetPackageInfo internetPackageInfo)
    {
        _ipInfo = internetPackageInfo;
        return this;
    }

    public ITechReadyActBuilder AddCertPackageInfo(CertPackageInfo certPackageInfo)
    {
        _certPackageInfo = certPackageInfo;
        return this;
    }

    public ITechReadyActBuilder AddRegisteredSoftware(List<RegisteredSoftware> software)
    {
        _registeredSoftwares = software;
        return this;
    }

    public ITechReadyActBuilder AddPassport(Passport passport)
    {
        _passport = passport;
        return this;
    }

    public ActKegeReport Build()
    {
        var report = new ActKegeReport();

        // Without a prior AddExamInfo, this line throws NullReferenceException.
        report.RegionCode = _examInfo!.RegionCode;
        report.StationCode = _examInfo.StationCode;
        report.SubjectCode = _examInfo.SubjectCode;
        // The wave code is fixed at 0 whatever exam info was supplied.
        report.WaveCode = 0;
        report.SubjectName = _examInfo.SubjectName;
        report.ExamDate = _examInfo.ExamDate;
        report.AuditoryCode = _examInfo.AuditoriumCode;
        report.PositionNumber = _examInfo.ComputerNumber;
        report.IsReserve = _examInfo.IsReserve;
        report.SoftVersion = _appVersion;
        report.ComputerInfo = _computerInfo;
        report.ComputerUniqueHash = _computerUniqueHash;
        report.ComputerUniqueValue = _computerUniqueValue;
        report.ExamType = _examInfo.ExamType;
        // An exam marked IsOvz gets the PIA station version; every other exam gets PK.
        report.StationVersion = _examInfo.IsOvz ? StationVersion.PIA : StationVersion.PK;
        // The "000" format zero-pads the computer number to three digits, and width 3 right-aligns
        // it. For example, 7 becomes "007", while 1234 stays "1234".
        report.Place = $"{_examInfo.ComputerNumber,3:000}";
        // The null-conditional leaves the package hash and creation time null when
        // AddCertPackageInfo was never called.
        report.CertificatePackageHash = _certPackageInfo?.Md5;
        report.CertificatePackageCreateTime = _certPackageInfo?.PackageDateTime;
        report.CertificateInfo = _certInfo;
        
        // Internet package info is required just like exam info; a missing value throws here.
        report.FullPackageFileName = _ipInfo!.FileName;
        report.FullPackageLoadDate = _ipInfo.LoadDate;
        report.FullPackageFileHash = _ipInfo.PackageHash;
        report.RegisteredSoftwares = _registeredSoftwares;
        report.Passport = _passport;

        return report;
    }
}
