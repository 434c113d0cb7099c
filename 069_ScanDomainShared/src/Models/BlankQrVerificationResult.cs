using Kim.Common.Infrastructure.Enums;

namespace Scan.Domain.Shared.Models;

public class BlankQrVerificationResult
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public int SubjectCode { get; set; }
    public string Ean13 { get; set; }
    public string NextBlankEan13 { get; set; }
    public BlankBarcodeType BlankType { get; set; }
        
    /// <summary>
    /// Возможна ошибка в QR-коде. Отличный формат от того, который был определён по штрих-коду. (ini файл не соответствует бланку)
    /// </summary>
    public BadFormatType BadFormat { get; set; }
    public string StationGuid { get; set; }
}
