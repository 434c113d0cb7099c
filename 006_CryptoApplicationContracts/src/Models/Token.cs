namespace Crypto.Application.Contracts.Models;

/// <summary>
/// Информация об устройстве
/// </summary>
public class Token
{
    public string Container { get; set; }

    public string Provider { get; set; }
}
