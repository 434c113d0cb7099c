/*
 * Splits a 32-digit form QR code into fixed-width fields and attaches the caller's key. It returns
 * null when the code does not match.
 */
namespace Scan.Domain.Utils;

using System.Text.RegularExpressions;

public class FormQrInfo
{
    private static Regex _regex;

    static FormQrInfo()
    {
        // Group widths are 4, 1, 2, 2, 4, 2, 2, 4, 4, 1 and 6, for 32 digits in all. The anchors
        // reject any extra characters.
        _regex = new Regex(@"^(\d{4})(\d{1})(\d{2})(\d{2})(\d{4})(\d{2})(\d{2})(\d{4})(\d{4})(\d{1})(\d{6})$");
    }

    public static FormQrInfo Parse(Guid key, string qrCode)
    {
        // Because the pattern is anchored, the input gives either zero matches or one match.
        var match = _regex.Matches(qrCode);
        if (match.Count != 1)
        {
            return null;
        }

        // Three numeric groups are converted to int, so "03" becomes 3. The other groups stay
        // strings and keep their leading zeros.
        var result = new FormQrInfo
        {
            Key = key,
            BlankType = match[0].Groups[1].Value,
            BlankSubType = Convert.ToInt32(match[0].Groups[2].Value),
            PageNo = Convert.ToInt32(match[0].Groups[3].Value),
            FullPageCount = Convert.ToInt32(match[0].Groups[4].Value),
            ExamDate = match[0].Groups[5].Value,
            SubjectCode = match[0].Groups[6].Value,
            RegionCode = match[0].Groups[7].Value,
            StationCode = match[0].Groups[8].Value,
            AuditoryCode = match[0].Groups[9].Value,
            GVE = match[0].Groups[10].Value,
            BlankPrintDateTime = match[0].Groups[11].Value
        };

        return result;
    }

    public Guid Key { get; set; } // Уникальный ключ бланка

    public string BlankType { get; set; }  // Код типа бланка

    public int BlankSubType { get; set; } // Подтип бланка

    public int PageNo { get; set; } // Номер страницы

    public int FullPageCount { get; set; } // Количество страниц

    public string ExamDate { get; set; } // Дата экзамена

    public string SubjectCode { get; set; } // код предмета

    public string RegionCode { get; set; } // код региона

    public string StationCode { get; set; } // код ППЭ

    public string AuditoryCode { get; set; } // код аудитории

    public string GVE { get; set; } // код гве

    public string BlankPrintDateTime { get; set; } // дата печати
}
