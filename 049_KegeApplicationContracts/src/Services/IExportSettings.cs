/*
 * Exposes one read-only setting, the export answer folder name.
 */
namespace Kege.Application.Contracts.Services;

public interface IExportSettings
{
    string ExportAnswerFolderName { get; }
}
