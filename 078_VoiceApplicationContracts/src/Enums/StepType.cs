/*
 * Exam flow steps numbered implicitly from ReadyToStart = 0 to Finish = 4, so reordering the
 * members changes their integer values.
 */
namespace Voice.Application.Contracts.Enums;

public enum StepType
{
    ReadyToStart,
    StartSpeaking,
    Task,
    Question,
    Finish
}
