/*
 * Picks which help RTF file the base help service loads from this assembly's resource folder.
 */
using ExamManagement.Domain.Shared.Enums;
using Scheduler.Core.Enums;

namespace Scan.Domain.Ege.Services.Helps;

internal class HelpResourceService : Scan.Domain.Services.Helps.HelpResourceService
{
    public override string ResourceFolderPath => "Scan.Domain.Ege.Resources";

    /// <summary>
    /// The choice depends on the blank set type and the staff flag. For example, Kege with isStaff
    /// gives HelpKEGEStaffExam.rtf, while staff BasicMath and staff Written share
    /// HelpStaffExam.rtf. Any other blank set yields an empty name.
    /// </summary>
    protected override string GetResourceName(BlankSetType blankSetType, ModuleType module, bool isStaff)
    {
        return blankSetType switch
        {
            BlankSetType.BasicMath => isStaff ? "HelpStaffExam.rtf" : "HelpMathExam.rtf",
            BlankSetType.Kege => isStaff ? "HelpKEGEStaffExam.rtf" : "HelpKEGEExam.rtf",
            BlankSetType.Written => isStaff ? "HelpStaffExam.rtf" : "HelpAllExam.rtf",
            BlankSetType.Voice => isStaff ? "HelpVoiceStaffExam.rtf" : "HelpVoiceExam.rtf",
            _ => string.Empty
        };
    }
}
