/*
 * Result level of a check, with None as the default zero value.
 */
namespace Shared.Application.Contracts.Enums
{
    public enum CheckStatus
    {
        None,
        Success,
        Warning,
        Error
    }
}
