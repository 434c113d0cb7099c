/*
 * Registers and reads the end protocol and journal of an exam module. Both reads may return null.
 */
using ExamManagement.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Models;
using Shared.Application.Contracts.Enums;

namespace ExamManagement.Application.Contracts.Services;

public interface IFinishExamService
{
    /// <summary>
    /// An optional ModuleType, null by default, is accepted both when registering the protocol and
    /// when reading it.
    /// </summary>
    Task<ExamProtocol> RegisterExamProtocolAsync(int examModuleId, EndExamReason reason, ModuleType? moduleType = null);

    Task<ExamJournal> RegisterJournalAsync(int examModuleId);

    Task<ExamProtocol?> GetExamProtocolAsync(int examModuleId, ModuleType? moduleType = null);

    Task<ExamJournal?> GetJournalAsync(int examModuleId);
}
