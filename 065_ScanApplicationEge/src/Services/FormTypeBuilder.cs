/*
 * Chooses the list of form types a blank set needs in one auditorium, overriding the base
 * FormTypeBuilder. The staff auditorium code gets two entries built from the same station code,
 * with arguments (2, 1) and (2, 2). It then gets a task form picked by blank set type, plus one
 * extra form for experimental chemistry. Every other auditorium code gets three or four single
 * entries, chosen by a switch on the blank set type. Every entry comes from the inherited
 * BuildFormType.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Application.Contracts.Models;
using Scan.Application.Services;
using Scan.Domain.Shared.Enums;

namespace Scan.Application.Ege.Services;

public class FormTypeBuilder : Application.Services.FormTypeBuilder
{
    public override List<FormType> GetFormTypes(Scheduler.Core.Enums.BlankSetType blankSetType, int auditoriumCode)
    {
        var formTypes = new List<FormType>();

        // The cast compares the raw auditorium code with the Staff enum value, so any other code,
        // including an unknown one, takes the else branch.
        if (auditoriumCode == (int)AuditoriumCodes.Staff)
        {
            // The task form picked here is added last, after the shared entries. Blank set types
            // other than ChemistryExperimental and Computer fall to NOT_DEFINED_022.
            var task = blankSetType switch
            {
                Scheduler.Core.Enums.BlankSetType.ChemistryExperimental => FormStationCodes.NOT_DEFINED_021,
                Scheduler.Core.Enums.BlankSetType.Computer => FormStationCodes.NOT_DEFINED_020,
                _ => FormStationCodes.NOT_DEFINED_022
            };
            formTypes.AddRange(new[] {
                BuildFormType(FormStationCodes.NOT_DEFINED_008, 2, 1),
                BuildFormType(FormStationCodes.NOT_DEFINED_008, 2, 2),
            });

            // Example: ChemistryExperimental at the staff code yields four entries in order 008,
            // 008, 005, 021, while Computer yields 008, 008, 020.
            if (blankSetType == Scheduler.Core.Enums.BlankSetType.ChemistryExperimental)
            {
                formTypes.Add(BuildFormType(FormStationCodes.NOT_DEFINED_005, 1, 1));
            }
            formTypes.Add(BuildFormType(task, 1, 1));
        }
        else
        {
            switch (blankSetType)
            {
                case Scheduler.Core.Enums.BlankSetType.Chemistry:
                    formTypes.AddRange(new[] {
                        BuildFormType(FormStationCodes.NOT_DEFINED_003, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_004, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_005, 1, 1),
                    });
                    break;
                // Unlike Chemistry, this case has only two entries, and it has no NOT_DEFINED_005.
                case Scheduler.Core.Enums.BlankSetType.ChemistryExperimental:
                    formTypes.AddRange(new[] {
                        BuildFormType(FormStationCodes.NOT_DEFINED_009, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_004, 1, 1),
                    });
                    break;
                case Scheduler.Core.Enums.BlankSetType.Computer:
                    formTypes.AddRange(new[] {
                        BuildFormType(FormStationCodes.NOT_DEFINED_010, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_004, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_005, 1, 1),
                    });
                    break;
                // Any blank set type not listed above gets four entries, with NOT_DEFINED_006
                // placed between 004 and 005.
                default:
                    formTypes.AddRange(new[] {
                        BuildFormType(FormStationCodes.NOT_DEFINED_003, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_004, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_006, 1, 1),
                        BuildFormType(FormStationCodes.NOT_DEFINED_005, 1, 1),
                    });
                    break;
            }
        }

        // A new list is built on each call, and its order follows the order in which the entries
        // were added.
        return formTypes;
    }
}
