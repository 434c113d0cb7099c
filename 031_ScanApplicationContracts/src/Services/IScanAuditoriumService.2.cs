using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IScanAuditoriumService
{
    Task<int> CreateTestAuditoriumAsync(int examModuleId);
    Task<int> CreateStaffAuditoriumAsync(int examModuleId);
    Task AddOrUpdateScanAuditoriumsFromPrintJournalsAsync(int examModuleId);
    Task AddAuditoriumsFromKeyAsync(int examModuleId, int symmetricKeyId);
    Task<ScanAuditorium> CreateAuditoriumAsync(int examModuleId);
    Task<ScanAuditorium> GetAsync(int examModuleId, int auditoriumCode, bool skipDeleted = false);
    Task<ScanAuditorium> GetAsync(int scanAuditoriumExamId);
    Task<ScanAuditorium> SaveAsync(int examModuleId, ScanAuditorium scanAuditorium, string editor = "");
    Task<bool> NeedToSetAuditoriumInfoAsync(int scanAuditoriumExamId);
    Task<List<ScanAuditoriumInfo>> GetScanAuditoriumsAsync(int examModuleId);
    Task<List<ScanAuditoriumListItem>> GetAuditoriumListAsync(int examModuleId, bool skipDeleted = true);

    /// <summary>
    /// Сборки форм, разрешенные для сканирования
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <returns>Список форм, разрешенных для сканирования</returns>
    Task<List<string>> GetAllowedBlankTypeNamesAsync(int examModuleId);

    /// <summary>
    /// Удаление аудитории экзамена
    /// </summary>
    /// <param name="scanAuditoriumExamId">Идентификатор аудитории экзамена</param>
    /// <param name="editor">Имя пользователя инициировавшего удаление аудитории</param>
    Task DeleteAsync(int scanAuditoriumExamId, string editor);

    Task<bool> HasDuplicateAsync(int examModuleId, int auditoriumCode);
    Task<List<ScanAuditoriumLog>> GetChangeLogAsync(int scanAuditoriumExamId);
    Task<ScanAuditorium> UpdateExportTime(int scanAuditoriumExamId, DateTime exportTime);

    /// <summary>
    /// Создание аудитории экзамена с признаком регистрации
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <returns>Идентификатор созданной аудитории экзамена</returns>
    Task<int> CreateScanAuditoriumAsync(int examModuleId);

    /// <summary>
    /// Установка отпечатанных работ
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="auditoriumCode">Код аудитории экзамена</param>
    /// <param name="pritedCount">Отпечатанные работы</param>
    Task SetPrintedAsync(int examModuleId, int auditoriumCode, int? pritedCount );

    Task<IgnoreNotificationInfo> GetIgnoreNotificationInfo(int scanAuditoriumExamId);
    Task<IgnoreNotificationInfo> SetIgnoreNotificationsAsync(int scanAuditoriumExamId);

    /// <summary>
    /// Получить перечень форм, которые могут быть отсканированы для аудитории
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <param name="scanAuditoriumCode">Код аудитории экзамена (для аудиторний штаба ППЭ/ОИВ всегда должен быть == 9999)</param>
    /// <returns>Перечень форм, которые могут быть отсканированы для аудитории выбранного модуля экзамена</returns>
    Task<List<FormType>> GetAllowedFromTypesAsync(int examModuleId, int scanAuditoriumCode);

    /// <summary>
    /// Получить перечень бланков, которые могут быть отсканированы
    /// </summary>
    /// <param name="examModuleId">Идентификатор экзамена</param>
    /// <returns>Перечень бланков, которые могут быть отсканированы для выбранного модуля экзамена</returns>
    Task<List<BlankType>> GetAllowedBlankTypesAsync(int examModuleId);
}
