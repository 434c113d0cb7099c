namespace Voice.Domain.Shared.Models.Export;

/// <summary>
/// Информация о пакете сертификатов
/// </summary>
public class CertPackageInfo
{
    public string Md5 { get; set; }
    public DateTime PackageDateTime { get; set; }
}
