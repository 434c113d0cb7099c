/*
 * Creates report models of any ReportBase type and a builder that fills them. CreateModel sets the
 * exam type, software version and computer identity, then the builder's Set methods fill the rest,
 * chaining on the same instance. Members every report has are assigned directly; optional ones go
 * through reflection by property name, so a Set for a member T lacks does nothing. SaveToFileAsync
 * hands the model and a path to a callback made in CreateModel, which serializes the model into a
 * report folder under that path.
 */
using Audio.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Models;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities;
using Kim.ProtocolEntities.Acts;
using Kim.ProtocolEntities.Extensions;
using Kim.ProtocolEntities.Items;
using Kim.Serializer.Serializer;
using Scan.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using SymmetricKeys.Application.Contracts.Models;
using ScanAuditoriumInfo = Kim.ProtocolEntities.Items.ScanAuditoriumInfo;
using ScanSessionInfo = Kim.ProtocolEntities.Items.ScanSessionInfo;

namespace Reports.Application.Services.PrintProtocol;

public class PrintProtocolFactory : IPrintProtocolFactory
{
    private readonly IConfigurationService _configurationService;
    private readonly ISoftwareVersionService _softwareVersionService;
    private readonly IComputerInfoService _computerInfoService;
    private readonly IBSerializer _serializer;
    private readonly IFileSaver _fileSaver;

    public PrintProtocolFactory(IConfigurationService configurationService,
        ISoftwareVersionService softwareVersionService,
        IComputerInfoService computerInfoService,
        IBSerializer serializer,
        IFileSaver fileSaver)
    {
        _configurationService = configurationService;
        _softwareVersionService = softwareVersionService;
        _computerInfoService = computerInfoService;
        _serializer = serializer;
        _fileSaver = fileSaver;
    }

    public async Task<IPrintProtocolBuilder<T>> CreateModel<T>() where T : ReportBase, new()
    {
        // ExamType and the computer values are taken when the builder is made, while ReportPrefix
        // is read only when the report is saved.
        var model = new T
        {
            ExamType = _configurationService.ExamType,
            SoftVersion = _softwareVersionService.Get().Version,
            ComputerInfo = await _computerInfoService.GetComputerInfoAsync(),
            ComputerUniqueHash = await _computerInfoService.GetComputerUniqueHashAsync(),
            ComputerUniqueValue = await _computerInfoService.GetComputerUniqueHashValueAsync()
        };

        // The callback closes over this model and the factory's services; folder and file names
        // come from the model's report extensions with the configured prefix.
        return new PrintProtocolBuilder<T>(model, async report =>
        {
            var folder = Path.Combine(report.path, model.GetReportFolder(_configurationService.ReportPrefix));
            // Creates the report folder first; an existing one is left as is.
            Directory.CreateDirectory(folder);
            _fileSaver.Save(Path.Combine(folder, model.GetReportName(_configurationService.ReportPrefix)),
                await _serializer.SerializeAsync(model));
        });
    }
}

/// <summary>
/// Wraps one model: each Set changes it in place and returns this, so calls chain in any order and
/// a later call overwrites an earlier value for the same member.
/// </summary>
public class PrintProtocolBuilder<T> : IPrintProtocolBuilder<T> where T : ReportBase
{
    private readonly T _model;
    private readonly Func<(T model, string path), Task> _save;

    public PrintProtocolBuilder(T model, Func<(T model, string path), Task> save)
    {
        _model = model;
        _save = save;
    }

    public T GetModel() => _model;

    public IPrintProtocolBuilder<T> Set(ExamModule examModule)
    {
        _model.SubjectCode = examModule.SubjectCode;
        _model.SubjectName = examModule.SubjectName;
        _model.ExamDate = examModule.ExamDate;
        _model.IsReserve = examModule.IsReserve;
        // A null AuditoriumCode keeps the code set before, e.g. by Set(Auditorium); a non-null one
        // overwrites it.
        _model.AuditoryCode = examModule.AuditoriumCode ?? _model.AuditoryCode;
        return this;
    }

    public IPrintProtocolBuilder<T> Set(Station station)
    {
        _model.RegionCode = station.RegionCode;
        _model.StationCode = station.StationCode;
        // The station's computer number becomes PositionNumber.
        _model.PositionNumber = station.ComputerNumber;
        return this;
    }

    public IPrintProtocolBuilder<T> Set(Auditorium auditorium)
    {
        // A null auditorium or code keeps the current AuditoryCode.
        _model.AuditoryCode = auditorium?.Code ?? _model.AuditoryCode;
        return this;
    }

    public IPrintProtocolBuilder<T> Set(EndExamReason reason) => Assign("Reason", reason);

    public IPrintProtocolBuilder<T> Set(StationPrintEndPrintedKims[] printed) => Assign("Printed", printed);

    /// <summary>
    /// Only the key's load date is stored; a null key passes null on.
    /// </summary>
    public IPrintProtocolBuilder<T> Set(SymmetricKey key) => Assign("KeyUploadDate", key?.LoadDate);

    public IPrintProtocolBuilder<T> Set(Equipment[] equipments) => Assign("Equipments", equipments);

    public IPrintProtocolBuilder<T> Set(CertificateInfo certificateInfo) => Assign("CertificateInfo", certificateInfo);

    public IPrintProtocolBuilder<T> Set(InternetPackage internetPackage)
    {
        Assign("FullPackageFileName", internetPackage?.FileName);
        Assign("FullPackageFileHash", internetPackage?.PackageHash);
        // Three members from one package; a null package passes null to each, and each is set only
        // where T has it.
        return Assign("FullPackageLoadDate", internetPackage?.LoadDate);
    }

    public IPrintProtocolBuilder<T> Set(TestScanningInfo testScan) => Assign("TestScanningInfo", testScan);

    public IPrintProtocolBuilder<T> Set(PlaybackInfo playbackInfo) => Assign("PlaybackInfo", playbackInfo);

    /// <summary>
    /// The int arrives boxed, so an int, int? or object property takes it, while an enum or long
    /// property is left unset.
    /// </summary>
    public IPrintProtocolBuilder<T> SetNoScanReason(int reason) => Assign("NoScanReason", reason);

    public IPrintProtocolBuilder<T> SetScanSessions(List<ScanSessionInfo> scanSessions) => Assign("ScanSessions", scanSessions);

    public IPrintProtocolBuilder<T> SetScanAuditoriums(ScanAuditoriumInfo[] auditoriums) => Assign("Auditoriums", auditoriums);

    /// <summary>
    /// Nothing is written until this runs; it hands the model and path to the factory's callback.
    /// </summary>
    public Task SaveToFileAsync(string path) => _save((_model, path));

    // Sets the model's property of that name when its type has one that takes the value.
    private IPrintProtocolBuilder<T> Assign(string name, object value)
    {
        // GetProperty searches the model's runtime type, so members of a subclass of T are found
        // too.
        var property = _model.GetType().GetProperty(name);
        // Null is set whenever the property exists; otherwise the value's runtime type must fit,
        // e.g. an Equipment[] fits an Equipment[] or IEnumerable<Equipment> property but not a
        // List<Equipment>.
        if (property != null && (value == null || property.PropertyType.IsInstanceOfType(value)))
        {
            property.SetValue(_model, value);
        }

        return this;
    }
}
