// Replaces part of the outside Kim library: task and answer kinds of a KIM.
namespace Kim.Integrations.Enums;

public enum TaskType
{
    Simple,
    Multiple,
    SelectOne
}

public enum AnswerType
{
    Field,
    Textual = Field,
    Table
}
