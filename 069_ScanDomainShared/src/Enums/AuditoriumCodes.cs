/*
 * Fixed auditorium codes, with Russian descriptions, for staff and for test scanning.
 */
using System.ComponentModel;

namespace Scan.Domain.Shared.Enums;

public enum AuditoriumCodes
{
    [Description("Штаб")] Staff = 7777,
    [Description("Тестовое сканирование")] Test = 10000
}
