/*
 * Maps a blank set type to the blank kinds and form codes that are allowed for it.
 */
namespace Scan.Domain.Utils;

using Kim.Common.Infrastructure.Enums;

using Scheduler.Core.Enums;

public static class BlankTypeConverter
{
    /// <summary>
    /// Primary allows both S1 and S2 through combined flags. Spare and SpareRecover allow only S1,
    /// and every other value allows All.
    /// </summary>
    public static BlankBarcodeType GetAllowedBlanks(this BlankSetType blankSetType)
    {
        return blankSetType switch
        {
            BlankSetType.Primary => BlankBarcodeType.S1 | BlankBarcodeType.S2,
            BlankSetType.Spare => BlankBarcodeType.S1,
            BlankSetType.SpareRecover => BlankBarcodeType.S1,
            _ => BlankBarcodeType.All,
        };
    }

    public static List<FormStationCodes> GetAuditoryForms(BlankSetType blankSetType)
    {
        var forms = new List<FormStationCodes>
        {
            FormStationCodes.Form_2,
            FormStationCodes.NEW_FORM_1,
            FormStationCodes.Form_3,
            FormStationCodes.NEW_FORM_10,
            FormStationCodes.NEW_FORM_10_1
        };

        // Only Spare leaves out NEW_FORM_10_2, so Primary and SpareRecover both get six forms.
        if (blankSetType != BlankSetType.Spare)
        {
            forms.Add(FormStationCodes.NEW_FORM_10_2);
        }

        return forms;
    }
}
