/*
 * Supplies one read-only folder name setting for answer export.
 */
namespace Voice.Application.Contracts.Services;

public interface IVoiceExportSettings
{
    string ExportAnswerFolderName { get; }
}
