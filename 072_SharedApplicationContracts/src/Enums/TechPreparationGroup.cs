/*
 * Groups technical preparation steps by area; Main is the zero default.
 */
namespace Shared.Application.Contracts.Enums;

public enum TechPreparationGroup
{
    Main,
    Scan,
    Print,
    Voice,
    Kege
}
