/*
 * Single async operation that saves an act to the given path.
 */
using System.Threading.Tasks;

namespace PrintDbo.Application.Contracts.Services;

public interface IReportService
{
    Task SaveActAsync(string path);
}
