using Kim.Common.Infrastructure.Entities;
using Kim.ProtocolEntities.Acts;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Export;

namespace Voice.Domain.Shared.Services.ReportBuilders;

/// <summary>
/// Построитель акта готовности
/// </summary>
public interface ITechReadyActBuilder
{
    /// <summary>
    /// Добавить информацию о версии програмного обеспечения
    /// </summary>
    /// <param name="appVersion"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddAppVersion(string appVersion);
    /// <summary>
    /// Добавить информацию об экзамене
    /// </summary>
    /// <param name="examInfo"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddExamInfo(ExamInfo examInfo);
    /// <summary>
    /// Добавить информацию о компьютере
    /// </summary>
    /// <param name="computerInfo"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddComputerInfo(Kim.Common.Infrastructure.Entities.ComputerInfo computerInfo);
    /// <summary>
    /// Добавить информацию об аудио устройстве
    /// </summary>
    /// <param name="audioDevice"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddAudioDevice(string audioDevice);
    ITechReadyActBuilder AddComputerUniqueHash(string computerUniqueHash);
    ITechReadyActBuilder AddComputerUniqueValue(string computerUniqueHashValue);
    /// <summary>
    /// Добавить информацию о сертификате
    /// </summary>
    /// <param name="certificateInfo"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddCertificateInfo(CertificateInfo certificateInfo);
    /// <summary>
    /// Добавить информацию о интернет-пакете
    /// </summary>
    /// <param name="internetPackageInfo"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddInternetPackageInfo(InternetPackageInfo internetPackageInfo);
    /// <summary>
    /// Добавить информацию о сертификате-пакете
    /// </summary>
    /// <param name="certPackageInfo"></param>
    /// <returns></returns>
    ITechReadyActBuilder AddCertPackageInfo(CertPackageInfo certPackageInfo);
    ActVoiceReport Build();

    ITechReadyActBuilder AddPassport(Passport passport);
}
