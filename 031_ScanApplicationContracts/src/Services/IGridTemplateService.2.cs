/*
 * Returns the grid template file that matches a given scan id.
 */
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IGridTemplateService
{
    Task<ScanFile> GetGridTemplateAsync(Guid scanId);
}
