/*
 * Kinds of technical preparation step, one per check or load action.
 */
namespace Shared.Application.Contracts.Enums;

public enum TechPreparationItemType
{
    CheckSystemDateTime,
    LoadInternetPackage,
    CheckScanner,
    CheckToken,
    LoadCertPackage,
    GenerateAct
}
