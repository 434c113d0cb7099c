using Kim.Common.Infrastructure.Enums;
using Scan.Application.Contracts.Enums;
using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScanService
{
    Task<List<ScanMetadata>> GetScansAsync(int scanAuditoriumExamId, ScanStats filter = ScanStats.All, bool includeDeleted = false);
    Task<ScanMetadata> GetScanAsync(Guid id);
    Task<ScanWithFile> GetScanWithFileAsync(Guid id);
    Task RemoveScansAsync(List<Guid> id);
    Task SaveScanAsync(ScannedImage image);
    Task<ScanFile> GetScanFileAsync(Guid id);
    Task<ScanFile> GetCroppedScanFileAsync(Guid id, CropImageInput input);
    Task<int> GetScansCountAsync(int examId, int auditoriumCode);
    Task ChangeScansOrderAsync(List<ScanOrder> orders);
    Task ChangeScanRotationAsync(Guid id, int angle);
    Task SortAsync(int scanAuditoriumExamId);
    Task<List<ScanSession>> GetSessionsAsync(int scanAuditoriumExamId, bool includeDeleted = false);

    /// <summary>
    /// Получение информации о начале и конце сканирования аудитории
    /// </summary>
    /// <param name="examModuleId">модуль экзамена</param>
    Task<ScanSessionInfo> GetSessionInfoAsync(int examModuleId);

    /// <summary>
    /// Задание общего комментария к неправильным изображениям
    /// </summary>
    /// <param name="comment">Комментарий</param>
    /// <param name="ids">Идентификаторы изображений сканированных бланков</param>
    Task SetCommentAsync(string comment, List<Guid> ids);

    /// <summary>
    /// Расчет кода предмета по QR-коду
    /// </summary>
    /// <param name="bt">Тип бланка</param>
    /// <param name="qr">Значение QR-кода</param>
    Task<int> ParseBlankSubjectCodeByQr(int scanSessionId, BlankBarcodeType bt,  string qr);

    /// <summary>
    /// Проверка возможности задать полту новый номер бланка
    /// </summary>
    /// <param name="scanId">Идентификатор сканированного изображения</param>
    Task<bool> CanChangeBlankNumberOrTypeAsync(Guid scanId);
    Task<bool> HasDuplicateAsync(Guid scanId, int scanAuditoriumExamId, string barcode);
    Task<bool> IsValidEan13Async(string barcode);
    Task<bool> IsValidBlankBarcodeTypeAsync(string barcode);
    Task SetBlankNumberAsync(Guid scanId, string barcode);
    Task SetBlankTypeAsync(Guid scanId, BlankType blankType);
    Task SetFormTypeAsync(Guid scanId, FormType type);
    Task UpdateScanAsync(Guid scanId, string recognitionJson);
    Task LogUsedScannerAsync();
    Task<byte[]> ConvertToTiffAsync(Guid id);
}
