/*
 * Creates and reads the station passport of an exam module. Reading may yield null.
 */
using ExamManagement.Application.Contracts.Models;

namespace ExamManagement.Application.Contracts.Services;

public interface IPassportService
{
    Task<PassportItem> CreatePassportAsync(int examModuleId, PassportItem dto);
    Task<PassportItem?> GetPassportAsync(int examModuleId);
}
