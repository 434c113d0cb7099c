using Kim.Common.Infrastructure.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Protocols;
using Voice.Domain.Shared.Models.Export;

namespace Voice.Domain.Shared.Services.ReportBuilders;

public interface IJournalBuilder
{
    IJournalBuilder AddAppVersion(string appVersion);
    IJournalBuilder AddExamInfo(ExamInfo examInfo);

    /// <summary>
    /// Добавить причину окончания экзамена
    /// </summary>
    /// <param name="endExamReason">Причина окончания экзамена</param>
    /// <returns></returns>
    IJournalBuilder AddEndExamReason(EndExamReason endExamReason);
    IJournalBuilder AddComputerInfo(ComputerInfo computerInfo);
    IJournalBuilder AddAudioDevice(string audioDevice);
    IJournalBuilder AddComputerUniqueHash(string computerUniqueHash);
    IJournalBuilder AddComputerUniqueValue(string computerUniqueHashValue);

    /// <summary>
    /// Добавить информацию о выгрузке ключа
    /// </summary>
    /// <param name="keyUploadInfo">Информация о выгрузке ключа</param>
    /// <returns></returns>
    IJournalBuilder AddKeyUploadInfo(KeyUploadInfo keyUploadInfo);

    /// <summary>
    /// Добавить список участников
    /// </summary>
    /// <param name="participants">Список участников</param>
    /// <returns></returns>
    IJournalBuilder AddParticipants(List<ParticipantWork> participants);
    ProtocolVoiceReport Build();
}
