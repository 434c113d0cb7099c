namespace Scan.Domain.Shared.Enums;

public enum BarcodeStatus
{
    Found, NotFound, Error,
    // the names the detectors test for a found code
    Ok = Found, OK = Found
}
