// Replaces the outside library BarCodesUtils: the data of the QR printed on an answer blank.
using Kim.Extension;
using Scheduler.Core.Enums;

namespace BarCodesUtils;

public class QrCodeParam
{
    public string Barcode { get; set; }
    public string BarcodeC { get; set; }
    public ExamType examType { get; set; }
    public string ComputerUniqueHash { get; set; }
    public int SubjectCode { get; set; }
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int AuditoriumCode { get; set; }
    public int PositionNumber { get; set; }
    public bool IsReserve { get; set; }
    public DateTime TmeGeneration { get; set; }
}

public static class QrCodeGenerator
{
    /// <summary>
    /// 83 characters: the barcode (13), the linked barcode (13), the exam type (2), then 55 hex
    /// digits XORed with the barcode's last five digits: the computer hash (32), the subject (2) and
    /// 21 hex digits of the decimal region(2) station(4) auditorium(4) position(3) reserve(1)
    /// ddMM, last year digit, HHmmss of the print time.
    /// </summary>
    public static string GetBlankQrData(QrCodeParam param)
    {
        var t = param.TmeGeneration;
        var data = UInt128.Parse($"{param.RegionCode:00}{param.StationCode:0000}{param.AuditoriumCode:0000}" +
                                 $"{param.PositionNumber:000}{(param.IsReserve ? 1 : 0)}{t:ddMM}{t.Year % 10}{t:HHmmss}");
        var encoded = $"{param.ComputerUniqueHash}{param.SubjectCode:00}{data:X21}".XorHexStrings(param.Barcode[^5..]);
        return $"{param.Barcode}{param.BarcodeC}{(int)param.examType:00}{encoded}";
    }
}
