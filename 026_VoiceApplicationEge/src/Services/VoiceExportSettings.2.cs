/*
 * Provides a constant export answer folder name through the settings interface.
 */
using Voice.Application.Contracts.Services;

namespace Voice.Application.Ege.Services;

internal class VoiceExportSettings : IVoiceExportSettings
{
    public string ExportAnswerFolderName => "exam";
}
