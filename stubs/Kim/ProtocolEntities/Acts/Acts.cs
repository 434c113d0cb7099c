// Replaces part of the outside Kim library: the technical readiness acts.
using Kim.ProtocolEntities.Items;

namespace Kim.ProtocolEntities.Acts;

public class CertificateInfo
{
    public string ContainerName { get; set; }
    public string RegNumber { get; set; }
    public string SerialNumber { get; set; }
    public string Thumbprint { get; set; }
}

public class ActReport : ReportBase
{
    public CertificateInfo CertificateInfo { get; set; }
    public string CertificatePackageHash { get; set; }
    public DateTime? CertificatePackageCreateTime { get; set; }
    public string FullPackageFileName { get; set; }
    public DateTime? FullPackageLoadDate { get; set; }
    public string FullPackageFileHash { get; set; }
}

public class ActKegeReport : ActReport
{
    public List<RegisteredSoftware> RegisteredSoftwares { get; set; }
    public Passport Passport { get; set; }
}

public class ActVoiceReport : ActReport
{
    public string AudioDevice { get; set; }
    public Passport Passport { get; set; }
}

public class ActScannerReport : ActReport
{
    public List<ScanSessionInfo> ScanSessions { get; set; }
}

public class ActPrintReport : ActReport
{
}

public class ActStationClientReport : ActReport
{
}
