using Reports.Domain.Contracts.Services;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;
using ExamManagement.Application.Contracts.Models;

namespace Voice.Domain.Shared.Services.ReportBuilders;

/// <summary>
/// Построитель Протокола 0103
/// </summary>
public interface IProtocol0103ReportModelBuilder : IReportModelBuilder
{
    /// <summary>
    /// Добавить информацию об экзамене
    /// </summary>
    /// <param name="examInfo"></param>
    /// <returns></returns>
    IProtocol0103ReportModelBuilder AddExamInfo(ExamInfo examInfo);

    /// <summary>
    /// Добавить информацию об используемом интернет-пакете
    /// </summary>
    /// <param name="internetPackage"></param>
    IProtocol0103ReportModelBuilder AddInternetPackage(InternetPackageInfo internetPackage);

    /// <summary>
    /// Добавление информации об доступном микрофоне
    /// </summary>
    /// <param name="equipment">Доступный микрофон</param>
    /// <returns></returns>
    IProtocol0103ReportModelBuilder AddAudioInputDevice(Equipment equipment);

    /// <summary>
    /// Добавление информации об доступных колонках
    /// </summary>
    /// <param name="equipment">Доступные колонок</param>
    /// <returns></returns>
    IProtocol0103ReportModelBuilder AddAudioOutputDevice(Equipment equipment);

    /// <summary>
    /// Добавление информации о паспорте
    /// </summary>
    /// <param name="passport"></param>
    /// <returns></returns>
    IProtocol0103ReportModelBuilder AddPassport(Passport passport);
    
    /// <summary>
    /// Добавление информации о компьютере
    /// </summary>
    /// <param name="computerInfo"></param>
    /// <returns></returns>
    IProtocol0103ReportModelBuilder AddComputerInfo(ComputerInfo computerInfo);
}
