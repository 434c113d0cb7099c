namespace Crypto.Application.Contracts.Models;

public class ReadTokenFileResult
{
    public string FileName { get; set; }

    /// <summary>
    /// Код региона
    /// </summary>
    public int RegionCode { get; set; }

    /// <summary>
    /// Номер станции рцои
    /// </summary>
    public int StationCode { get; set; }

    /// <summary>
    /// Успешная операция/неуспешная
    /// </summary>
    public bool Success { get; set; }

    /// <summary>
    /// Причина ошибки в случае неуспешного завершения операции
    /// </summary>
    public string? Reason { get; set; }
}
