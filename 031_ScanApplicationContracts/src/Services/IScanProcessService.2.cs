using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScanProcessService
{
    /// <summary>
    /// Обработка изображения, полученного со сканера
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    /// <param name="fileData">Массив байт с изображением</param>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="scanSessionId">Идентификатор сеанса сканирования</param>
    Task ProcessImageAsync(string fileName, byte[] fileData, int examModuleId, int scanSessionId);

    /// <summary>
    /// Запуск сеанса сканирования
    /// </summary>
    /// <param name="scanner">Сканер</param>
    /// <param name="scanAuditoriumExamId">Идентификатор сканированной аудитории экзамена</param>
    /// <returns>Идентификатор сессии сканирования</returns>
    Task<int> CreateScanSessionAsync(Scanner scanner, int scanAuditoriumExamId);

    /// <summary>
    /// Окончание сеанса сканирования
    /// </summary>
    /// <param name="scanSessionId">Идентификатор сессии сканирования</param>
    /// <returns>Результат сеанса сканирования</returns>
    Task<ScanSessionResult> CloseScanSessionAsync(int scanSessionId);

    /// <summary>
    /// Инициализация модуля распознавания
    /// </summary>
    Task InitRecognitionModule();
    Task ProcessImageAsync(ProcessImageInput input, CancellationToken token);
    Task ProcessImageAsync(Guid scanId);
}
