using ExamManagement.Domain.Shared.Enums;
using Scan.Domain.Services.Helps;
using Scheduler.Core.Enums;

namespace Scan.Domain.Egkr.Dramerix.Services.Helps
{
    internal class HelpResourceService : Domain.Services.Helps.HelpResourceService
    {
        /// <summary>
        /// Name of the resource folder where help files are stored
        /// </summary>
        public override string ResourceFolderPath => "Scanner.Domain.Ege.Resources";

        /// <summary>
        /// Returns the name of the hint file to which you need to navigate
        /// </summary>
        /// <param name="blankSetType">RPI KIM type (different windows for different types of RPI)</param>
        /// <param name="module">Module type</param>
        /// <param name="isStaff">if true, then the user in the staff membership is limited instruction to work with them</param>
        /// <returns></returns>
        protected override string GetResourceName(BlankSetType blankSetType, ModuleType module, bool isStaff)
        {
            switch (blankSetType)
            {
                case BlankSetType.Default:
                    // Default and Written share the same staff help file.
                    return isStaff ? "HelpStaffExam.rtf" : "HelpMathExam.rtf";
                case BlankSetType.Kege:
                    return isStaff ? "HelpKEGEStaffExam.rtf" : "HelpKEGEExam.rtf";
                case BlankSetType.Written:
                    return isStaff ? "HelpStaffExam.rtf" : "HelpAllExam.rtf";
                case BlankSetType.Voice:
                    return isStaff ? "HelpVoiceStaffExam.rtf" : "HelpVoiceExam.rtf";
            }

            // An unlisted set type yields an empty name instead of throwing.
            return string.Empty;
        }
    }
}
