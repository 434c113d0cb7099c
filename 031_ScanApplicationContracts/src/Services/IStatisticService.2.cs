using Scan.Application.Contracts.Models;

namespace Scan.Application.Contracts.Services;

public interface IStatisticService
{
    /// <summary>
    /// Обновление статистических данных
    /// </summary>
    /// <param name="examModuleId">Идентификатор модуля экзамена</param>
    /// <param name="auditoriumCode">Код аудитории экзамена</param>
    Task CalcAsync(int examModuleId, int auditoriumCode);

    /// <summary>
    /// Обновление статистических данных
    /// </summary>
    /// <param name="scanAuditoriumExamId">Идентификатор сканированной аудитории экзамена</param>
    Task CalcAsync(int scanAuditoriumExamId);

    /// <summary>
    /// Получение статистических данных
    /// </summary>
    /// <param name="scanAuditoriumExamId">Идентификатор сканированной аудитории экзамена</param>
    Task<ScanStatList> GetStatisticAsync(int scanAuditoriumExamId);

    /// <summary>
    /// Очистка статистических данных
    /// </summary>
    /// <param name="scanAuditoriumExamId">Идентификатор сканированной аудитории экзамена</param>
    Task ClearStatsAsync(int scanAuditoriumExamId);

    Task<Summary> GetSummaryAsync(int examModuleId);
}
