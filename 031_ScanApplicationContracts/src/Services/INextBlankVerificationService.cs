/*
 * Lists Bo2VerificationModel entries for a scan auditorium exam and saves them either one at a
 * time or as a whole list.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface INextBlankVerificationService
{
    Task<List<Bo2VerificationModel>> GetBo2ForVerificationAsync(int scanExamAuditoriumId);
    Task SaveAsync(Bo2VerificationModel model);
    Task SaveAsync(List<Bo2VerificationModel> models);
}
