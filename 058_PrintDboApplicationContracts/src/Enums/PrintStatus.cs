/*
 * Print request states with display texts; values start at 1, so 0 names no member.
 */
using System.ComponentModel;

namespace PrintDbo.Application.Contracts.Enums;

public enum PrintStatus
{
    [Description("Не подтверждено")] Printing = 1,

    [Description("Успешно напечатано")] Success = 2,

    [Description("Забраковано")] Failed = 3
}
