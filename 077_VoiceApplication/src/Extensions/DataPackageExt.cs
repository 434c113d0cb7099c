/*
 * Compares a data package with exam info and turns the package's exam date text into a DateTime.
 * Both methods parse the text with the fixed day.month.year pattern under invariant culture, so
 * text in any other form throws a FormatException.
 */
using System.Globalization;
using Data.Transfer.Enities;
using Voice.Domain.Shared.Models.Export;

namespace Voice.Application.Extensions;

public static class DataPackageExt
{
    /// <summary>
    /// Проверка совпадения пакета с информацией экзамена
    /// </summary>
    public static bool EqualsExam(this DataPackage package, ExamInfo examinfo)
    {
        // The parsed date has no time of day, so an exam info date that carries a time part never
        // matches; the parse runs before the region and station code checks and can throw first.
        return
            DateTime.ParseExact(package.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture) ==
            examinfo.ExamDate
            && package.RegionCode == examinfo.RegionCode
            && package.StationCode == examinfo.StationCode;
    }
    
    /// <summary>
    /// Получить дату экзамена в формате DateTime 
    /// </summary>
    public static DateTime GetExamDate(this DataPackage package)
    {
        return DateTime.ParseExact(package.ExamDate, "dd.MM.yyyy", CultureInfo.InvariantCulture);
    }
    
}
