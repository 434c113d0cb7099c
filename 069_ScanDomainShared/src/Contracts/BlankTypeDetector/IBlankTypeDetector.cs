using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Entities;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.Shared.Contracts.BlankTypeDetector;

public interface IBlankTypeDetector
{
    BlankBarcodeType Detect(Barcode barcode);

    string GetLinkedBarcode(string data);
}

/// <summary>
/// Определение подтипа бланка
/// по AV коду и попадании СНО в ШК
/// </summary>
public interface IBlankSubTypeDetector
{
    FormStationCodes Detect(Barcode barcode);
}

/// <summary>
/// Парсит спецсимвол НЕ НАЙДЕН или ОГРАНИЧИВАЮЩАЯ РАМКА НЕ НАЙДЕНА
/// (зависит от типа формы)
/// из публичной и резервной рассадок
/// </summary>
public interface IFormPageDetector
{
    PageInfo GetPageInfo(Barcode barcode);
}

public interface IBlankQrVerificationService
{
    /// <summary>
    /// Проверяет совпадение областей для бланков
    /// (предмет, вариант, лист...) из различных ШК
    /// </summary>
    /// <param name="qrCode">QR-код бланка</param>
    /// <param name="input">Информация об образе бланка</param>
    /// <param name="result">Результат проверки </param>
    /// <returns>True, если проверка прошла успешно, иначе - false</returns>
    /// <remarks>
    /// Результат проверки может не попадать в условие успешности 
    /// </remarks>
    bool Verify(string qrCode, ScanExamInfo input, out BlankQrVerificationResult result);
}

public interface IBlankTypeService
{
    /// <summary>
    /// Получает и заполняет полную информацию о бланке по его ШК
    /// </summary>
    BlankType? Parse(IEnumerable<Barcode> barcodes);

    string GetLinkedBarcode(string data);

    BlankBarcodeType GetBlankType(string ean13);

}
