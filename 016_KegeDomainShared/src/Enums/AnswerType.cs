/*
 * Tells whether an answer is a single field (0) or a table (1).
 */
namespace Kege.Domain.Shared.Enums;

public enum AnswerType
{
    Field = 0,
    Table = 1
}
