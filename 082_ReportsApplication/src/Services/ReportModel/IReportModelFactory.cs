using ExamManagement.Application.Contracts.Models;
using Kege.Application.Contracts.Models.Software;
using Print.Application.Contracts.Models;
using Reports.Application.Models;
using Scan.Application.Contracts.Models;
using Shared.Application.Contracts.Models;
using Model = Reports.Domain.Contracts.Models.ReportModel;

namespace Reports.Application.Services.ReportModel;

public interface IReportModelFactory
{
    /// <summary>
    /// A new model of type T, stamped with the time of this call and the exam type of the station.
    /// </summary>
    IReportModelBuilder<T> CreateModel<T>() where T : Model, new();
}

/// <summary>
/// Each Set fills the report interfaces of the model that the value belongs to; a model without
/// that interface takes nothing from it.
/// </summary>
public interface IReportModelBuilder<T> where T : Model
{
    DateTime CreateDate { get; }

    T GetModel();

    IReportModelBuilder<T> Set(ExamModule examModule);
    IReportModelBuilder<T> Set(Station station);
    IReportModelBuilder<T> Set(Auditorium auditorium);
    IReportModelBuilder<T> Set(InternetPackage internetPackage);
    IReportModelBuilder<T> Set(LinuxSystemData systemData);
    IReportModelBuilder<T> Set(Passport passport);
    IReportModelBuilder<T> Set(List<SoftwareForReport> software);
    IReportModelBuilder<T> Set(PrintKimInfo testPrint);
    IReportModelBuilder<T> Set(TestScanningInfo testScan);
    IReportModelBuilder<T> Set(Equipment equipment);

    /// <summary>
    /// The working directory.
    /// </summary>
    IReportModelBuilder<T> Set(string workingDirectory);
}
