/*
 * Picks station forms and form stickers, optionally narrowed to listed subtypes and stripped of
 * excluded ones.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;

namespace Scan.Domain.ScanStatistic;

/// <summary>
/// Бланки (анкеты участника, наклейки на бланки ответов).
/// </summary>
public class StatForms(
    StatParams statParams, 
    IEnumerable<FormStationCodes>? include = null, 
    IEnumerable<FormStationCodes>? excluded = null)
    : StatBase(statParams)
{
    /// <summary>
    /// Null means no restriction. An empty include list admits no scan, while an empty exclude list
    /// removes none.
    /// </summary>
    private readonly IEnumerable<FormStationCodes>? _include = include;
    private readonly IEnumerable<FormStationCodes>? _excluded = excluded;

    /// <inheritdoc />
    protected override Func<IFilterable, bool> GetPredicate()
    {
        // BlankType must lie wholly within the three-flag mask before the subtype checks apply.
        return s =>
            (BlankBarcodeType.StationForm | BlankBarcodeType.FormSticker | BlankBarcodeType.StationFormSticker).HasFlag(s.BlankType) &&
            (_include == null || _include.Any(e => s.BlankSubType == e)) &&
            (_excluded == null || _excluded.All(e => s.BlankSubType != e));
    }
}
