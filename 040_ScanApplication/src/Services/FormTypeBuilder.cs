/*
 * Produces the list of blank form types expected for an auditorium. A staff auditorium gets a
 * fixed set that includes a two-page 1800 form listed once per page. Every other auditorium gets a
 * main form chosen by blank set type, followed by 1202, 1203 and 1204. BuildFormType turns each
 * code into a FormType with its code, description, page count and page number.
 */
using Kim.Common.Infrastructure.Enums;
using Kim.Extension;
using Scan.Application.Contracts.Models;
using Scan.Application.Contracts.Services;
using Scheduler.Core.Enums;
using Scan.Domain.Shared.Enums;

namespace Scan.Application.Services;

/// <summary>
///     Построитель типов бланков
/// </summary>
public class FormTypeBuilder : IFormTypeBuilder
{
    /// <summary>
    ///     Метод получения списка типов бланков по коду аудитории
    /// </summary>
    /// <param name="blankSetType">Тип комплекта бланков</param>
    /// <param name="auditoriumCode">Код аудитории</param>
    public virtual List<FormType> GetFormTypes(BlankSetType blankSetType, int auditoriumCode)
    {
        var result = new List<FormType>();
        // An auditorium code equal to the Staff value selects the staff set whatever blankSetType
        // is.
        if (auditoriumCode == (int)AuditoriumCodes.Staff)
            result.AddRange(new[]
            {
                BuildFormType(FormStationCodes._1202, 1),
                BuildFormType(FormStationCodes._1204, 1),
                BuildFormType(FormStationCodes._1800, 2),
                BuildFormType(FormStationCodes._1800, 2, 2)
            });
        else
        {
            FormStationCodes mainCode;
            // Any blank set type not listed falls back to the same main code as MainDisk.
            switch (blankSetType)
            {
                case BlankSetType.MainDisk:
                    mainCode = FormStationCodes._502;
                    break;
                case BlankSetType.Standard:
                    mainCode = FormStationCodes._5021;
                    break;
                case BlankSetType.Navigator:
                    mainCode = FormStationCodes._5023;
                    break;
                default:
                    mainCode = FormStationCodes._502;
                    break;
            }

            result.AddRange(new[]
            {
                BuildFormType(mainCode),
                BuildFormType(FormStationCodes._1202),
                BuildFormType(FormStationCodes._1203),
                BuildFormType(FormStationCodes._1204)
            });
        }

        return result;
    }

    /// <summary>
    ///     Метод формирования типа бланка по коду с описанием
    /// </summary>
    /// <param name="subtype">Код бланка</param>
    /// <param name="pageCount">Всего страниц</param>
    /// <param name="pageNumber">Номер страницы</param>
    protected FormType BuildFormType(FormStationCodes subtype, int pageCount = 1, int pageNumber = 1)
    {
        // The description is the enum's description joined with ", ". Only code 1800 on a page
        // after the first gets the continuation suffix, so the staff list shows the 1800 form
        // twice, with the second entry marked as a continuation.
        return new FormType
        {
            Code = (int)subtype,
            Description = subtype.GetDescription(", ") + ((int)subtype == 1800 && pageNumber > 1 ? "(продолжение)" : string.Empty),
            PageCount = pageCount,
            PageNumber = pageNumber
        };
    }
}
