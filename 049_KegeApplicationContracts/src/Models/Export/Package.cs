namespace Kege.Application.Contracts.Models.Export;

/// <inheritdoc />
public class Package : KegeExportItem
{
}
