using System.ComponentModel;

namespace PrintDbo.Domain.Shared.Enums;

/// <summary>
/// The values match PrintDbo.Application.Contracts.Enums.PrintStatus, which the confirmation maps
/// from.
/// </summary>
public enum PrintStatus
{
    [Description("Не подтверждено")] Waiting = 1,
    [Description("Успешно напечатано")] Completed = 2,
    [Description("Забраковано")] Rejected = 3
}
