/*
 * Supplies the export answer folder name as a fixed constant.
 */
using Kege.Application.Contracts.Services;

namespace Kege.Application.Services;

internal class ExportSettings : IExportSettings
{
    public string ExportAnswerFolderName => "KEGE_exam";
}
