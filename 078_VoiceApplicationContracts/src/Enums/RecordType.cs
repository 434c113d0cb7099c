/*
 * Two record kinds with explicit values 1 and 2, each with a display description, so a default
 * value of 0 names no member.
 */
using System.ComponentModel;

namespace Voice.Application.Contracts.Enums;

public enum RecordType
{
    [Description("Запись номера КИМ")]
    KimNumber = 1,
    [Description("Запись ответа на вопрос")]
    Answer = 2,
}
