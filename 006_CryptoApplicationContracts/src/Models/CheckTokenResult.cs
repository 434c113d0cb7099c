namespace Crypto.Application.Contracts.Models;

public class CheckTokenResult
{
    /// <summary>
    /// Имя контейнера либо серийный номер
    /// </summary>
    public String Container { get; set; }

    /// <summary>
    /// Результат проверки является успешным (true)
    /// или неуспешным (false)
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// Описание ошибки в случае неуспешного завершения проверки
    /// </summary>
    public string? Reason { get; set; }

    /// <summary>
    /// Существуют ли какие-либо проблемы, связанные с операцией
    /// Например сертификат истекает через определенное кол-во дней
    /// </summary>
    public bool HasWarning { get; set; }
}
