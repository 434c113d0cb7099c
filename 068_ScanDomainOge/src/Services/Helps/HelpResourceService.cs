/*
 * Chooses the OGE scanning help document, an RTF resource under ResourceFolderPath, from the blank
 * set and whether the material is staff; the module argument is not used.
 */
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;

namespace Scan.Domain.Oge.Services.Helps
{
    /// <summary>
    /// Провайдер гайдов для сканирования ОГЭ
    /// </summary>
    internal class HelpResourceService : Domain.Services.Helps.HelpResourceService
    {
        public override string ResourceFolderPath => @"Scanner.Domain.Oge.Resources";

        protected override string GetResourceName(BlankSetType blankSetType, ModuleType module, bool isStaff)
        {
            switch (blankSetType)
            {
                case BlankSetType.Voice:
                    return isStaff ? "HelpVoiceStaffExam.rtf" : "HelpVoiceExam.rtf";

                case BlankSetType.Standart:
                    return isStaff ? "HelpStaffExam.rtf" : "HelpAllExam.rtf";
            }
            // Blank sets other than Voice and Standart get an empty resource name.
            return string.Empty;
        }
    }
}
