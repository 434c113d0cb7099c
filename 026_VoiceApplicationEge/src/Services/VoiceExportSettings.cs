/*
 * Supplies a fixed answer export folder name through the IVoiceExportSettings contract.
 */
using Voice.Application.Contracts.Services;

namespace Voice.Application.Ege.Services;

internal class VoiceExportSettings : IVoiceExportSettings
{
    public string ExportAnswerFolderName => "exam";
}
