namespace Kege.Application.Contracts.Models.Export;

/// <inheritdoc />
public class Blank : KegeExportItem
{
}
