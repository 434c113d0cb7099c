/*
 * Blank rules for statistics: the form types each StatParams requires, the blank types each
 * subject allows, and flags for ignored notifications and other subjects.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Entities;

namespace Scan.Domain.Shared.Contracts.ScanStatistic;

public interface IBlankConfiguration
{
    bool IgnoreNotifications { get; }

    IEnumerable<FormStationCodes> GetRequiredFormTypes(StatParams args);

    BlankBarcodeType GetAllowedBlankTypes(Subject subject);

    bool CanBeOtherSubject { get; }
}
