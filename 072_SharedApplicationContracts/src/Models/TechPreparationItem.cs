/*
 * One technical preparation step: its kind, a display name, and a CheckStatus that starts as None
 * until set.
 */
using Shared.Application.Contracts.Enums;

namespace Shared.Application.Contracts.Models;

public class TechPreparationItem
{
    public TechPreparationItemType ItemType { get; set; }

    public CheckStatus Status { get; set; }

    public string Name { get; set; }
}
