/*
 * Check outcome for a settings change, with an optional explanatory reason.
 */
using Shared.Application.Contracts.Enums;

namespace ExamManagement.Application.Contracts.Models;

public class CanChangeSettingsResult
{
    public CheckStatus CheckStatus { get; set; }

    public string? Reason { get; set; }
}
