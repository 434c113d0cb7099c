namespace Scan.Domain.Shared.Enums;

public enum BarcodeStatus
{
    Found, NotFound, Error
}
