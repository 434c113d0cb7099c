/*
 * Declares an internal class with no members, so it carries no behavior.
 */
namespace Shared.Domain.Contracts;

internal class Models
{
}
