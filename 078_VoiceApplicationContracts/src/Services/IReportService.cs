/*
 * Exam reports for a module: each Print method has a Save counterpart that also takes a target
 * path, for protocol 0103 and the end-exam protocol, and there are further saves for the tech
 * ready act and the journal.
 */
using Voice.Domain.Shared.Models;
using Shared.Application.Contracts.Enums;

namespace Voice.Application.Contracts.Services;

public interface IReportService
{
    Task PrintProtocol0103Async(int examModuleId);
    Task SaveProtocol0103Async(int examModuleId, string path);
    Task SaveTechReadyActAsync(int examModuleId, string path);
    Task PrintEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason);
    Task SaveEndExamProtocolAsync(int examModuleId, EndExamReason endExamReason, string path);
    Task SaveJournalAsync(int examModuleId, string path);
    /// <summary>
    /// Synchronous; builds a cover document as bytes from VoicePackage values keyed by string.
    /// </summary>
    byte[] GenerateVoiceCoverDocument(Dictionary<string, VoicePackage> collection);
}
