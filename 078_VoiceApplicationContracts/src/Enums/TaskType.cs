/*
 * Task kinds valued 0 to 2, so an unset TaskType field reads as Simple.
 */
namespace Voice.Application.Contracts.Enums;
public enum TaskType
{
    Simple,
    Multiple,
    SelectOne
}
