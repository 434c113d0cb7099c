namespace Scan.Application.Contracts.Services;

public interface IHelpService
{
    /// <summary>
    /// Отправка html-страницы инструкции
    /// </summary>
    /// <param name="scanAuditoriumExamId">Идентификатор сканированной аудитории экзамена</param>
    /// <returns>html-страница инструкции</returns>
    Task<string> GetHelpAsync(int scanAuditoriumExamId);
}
