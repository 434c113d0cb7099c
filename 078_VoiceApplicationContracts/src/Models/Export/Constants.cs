/*
 * Holds the shared tech_kim string; as a const it is compiled into callers, so changing it means
 * rebuilding them.
 */
namespace Voice.Application.Contracts.Models.Export;

public static class Constants
{
    public const string TECH_KIM = "tech_kim";
}
