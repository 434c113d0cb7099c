/*
 * Assembles an ActVoiceReport the same way: each chained Add call stores one part and returns this
 * builder, and Build copies the stored parts into a new act. The exam info gives the codes, date,
 * position and station version, and the internet package info gives the full package file name,
 * load date and hash. The injected AutoMapper mapper turns the passport into the protocol passport
 * type. Calling an Add again replaces the stored part, and Build changes no field, so repeated
 * calls give equal acts.
 */
using AutoMapper;
using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Enums;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using Voice.Domain.Shared.Services.ReportBuilders;
using ComputerInfo = Kim.Common.Infrastructure.Entities.ComputerInfo;

namespace Voice.Domain.Services.ReportBuilders;

/// <summary>
/// The technical readiness act of the voice station. Build needs AddExamInfo and
/// AddInternetPackageInfo; the other parts stay null when omitted.
/// </summary>
internal class TechReadyActBuilder(IMapper mapper) : ITechReadyActBuilder
{
    private string _appVersion;
    private string _audioDevice;
    private CertificateInfo _certInfo;
    /// <summary>
    /// Optional: when it is not added, both certificate package fields of the act come out null
    /// through the null-conditional reads in Build.
    /// </summary>
    private CertPackageInfo _certPackageInfo;
    private ComputerInfo _computerInfo;
    private string _computerUniqueHash;
    private string _computerUniqueValue;
    private ExamInfo _examInfo;
    private InternetPackageInfo _ipInfo;
    /// <summary>
    /// Mapped rather than copied, because the act takes Kim.ProtocolEntities.Items.Passport.
    /// </summary>
    private Passport _passport;

    public ITechReadyActBuilder AddAppVersion(string appVersion) { _appVersion = appVersion; return this; }
    public ITechReadyActBuilder AddExamInfo(ExamInfo examInfo) { _examInfo = examInfo; return this; }
    public ITechReadyActBuilder AddComputerInfo(ComputerInfo computerInfo) { _computerInfo = computerInfo; return this; }
    public ITechReadyActBuilder AddAudioDevice(string audioDevice) { _audioDevice = audioDevice; return this; }
    public ITechReadyActBuilder AddComputerUniqueHash(string computerUniqueHash) { _computerUniqueHash = computerUniqueHash; return this; }
    public ITechReadyActBuilder AddComputerUniqueValue(string computerUniqueHashValue) { _computerUniqueValue = computerUniqueHashValue; return this; }
    public ITechReadyActBuilder AddCertificateInfo(CertificateInfo certificateInfo) { _certInfo = certificateInfo; return this; }
    public ITechReadyActBuilder AddInternetPackageInfo(InternetPackageInfo internetPackageInfo) { _ipInfo = internetPackageInfo; return this; }
    public ITechReadyActBuilder AddCertPackageInfo(CertPackageInfo certPackageInfo) { _certPackageInfo = certPackageInfo; return this; }
    public ITechReadyActBuilder AddPassport(Passport passport) { _passport = passport; return this; }

    /// <summary>
    /// Place pads the computer number to three digits (12 gives "012"), and AuditoryCode uses 0 for
    /// an exam without an auditorium code; unlike the certificate package, the internet package
    /// fields are read from _ipInfo without a null check.
    /// </summary>
    public ActVoiceReport Build() => new()
    {
        RegionCode = _examInfo.RegionCode,
        StationCode = _examInfo.StationCode,
        SubjectCode = _examInfo.SubjectCode,
        SubjectName = _examInfo.SubjectName,
        ExamDate = _examInfo.ExamDate,
        AuditoryCode = _examInfo.AuditoriumCode ?? 0,
        PositionNumber = _examInfo.ComputerNumber,
        IsReserve = _examInfo.IsReserve,
        ExamType = _examInfo.ExamType,
        StationVersion = _examInfo.IsOvz ? StationVersion.PIA : StationVersion.PK,
        Place = $"{_examInfo.ComputerNumber:000}",
        SoftVersion = _appVersion,
        ComputerInfo = _computerInfo,
        ComputerUniqueHash = _computerUniqueHash,
        ComputerUniqueValue = _computerUniqueValue,
        CertificateInfo = _certInfo,
        CertificatePackageHash = _certPackageInfo?.Md5,
        CertificatePackageCreateTime = _certPackageInfo?.PackageDateTime,
        FullPackageFileName = _ipInfo.FileName,
        FullPackageLoadDate = _ipInfo.LoadDate,
        FullPackageFileHash = _ipInfo.PackageHash,
        AudioDevice = _audioDevice,
        Passport = mapper.Map<Kim.ProtocolEntities.Items.Passport>(_passport)
    };
}
