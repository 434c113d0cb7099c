/*
 * Takes the same PrintRequest as IPrintService, but its print returns only a Task, with no request
 * record.
 */
using System.Threading.Tasks;
using PrintDbo.Application.Contracts.Models;

namespace PrintDbo.Application.Contracts.Services;

public interface ITestPrintService
{
    Task PrintAsync(PrintRequest printRequest);

    Task<byte[]> GeneratePdfAsync(PrintRequest printRequest);
}
