/*
 * Plain holder of a container name and its certificate's registration number, serial number and
 * thumbprint.
 */
namespace Crypto.Application.Contracts.Models;

/// <summary>
/// Информация об устройстве
/// </summary>
public class TokenCertificate
{
    public string ContainerName { get; set; }
    public string RegNumber { get; set; }
    public string SerialNumber { get; set; }
    public string Thumbprint { get; set; }
}
