/*
 * A fluent builder for the exam journal. Each Add method returns the builder so calls can be
 * chained, and Build produces a ProtocolKegeReport. It collects the app version, exam and computer
 * data, the end reason, the key upload time, the KegeKim and a finish type.
 */
using Kege.Domain.Shared.Entities;
using Kege.Domain.Shared.Models.Export;
using Kim.Common.Infrastructure.Entities;
using Kim.Common.Infrastructure.Enums;
using Kim.ProtocolEntities.Protocols;

namespace Kege.Domain.Shared.Services;

public interface IJournalBuilder
{
    IJournalBuilder AddAppVersion(string appVersion);
    IJournalBuilder AddExamInfo(ExamInfo examInfo);
    IJournalBuilder AddEndExamReason(EndExamReason endExamReason);
    IJournalBuilder AddComputerInfo(ComputerInfo computerInfo);
    IJournalBuilder AddComputerUniqueHash(string computerUniqueHash);
    IJournalBuilder AddComputerUniqueValue(string computerUniqueHashValue);
    /// <summary>
    /// The key upload time may be null.
    /// </summary>
    IJournalBuilder AddKeyUploadInfo(DateTime? keyUploadInfo);
    IJournalBuilder AddKimInfo(KegeKim kimInfo);
    IJournalBuilder AddFinishType(int finishType);
    ProtocolKegeReport Build();
}
