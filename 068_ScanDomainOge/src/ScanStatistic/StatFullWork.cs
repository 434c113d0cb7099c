/*
 * Counts complete sets of OGE answer blanks for the current subject by overriding the shared
 * full-work statistic.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scan.Domain.Oge.ScanStatistic
{
    public class StatFullWork : Domain.ScanStatistic.StatFullWork
    {

        public StatFullWork(StatParams statParams) : base(statParams)
        {
        }
        public override int Count(IEnumerable<IFilterable> items)
        {
            // Staff material never yields full works, and a null or empty sequence also counts as
            // zero.
            if (IsStaff())
                return 0;

            if (items is null)
                return 0;
            // Also returns zero when no item is a non-Additional3 blank of this subject, so
            // Additional3 blanks on their own never count.
            if (!items.Any() || items.All(b => b.SubjectCode != StatParams.Subject.SubjectCode || b.BlankType == BlankBarcodeType.Additional3))
                return 0;

            //меньшее кол-во бланков
            var forSubjects = items.Where(b => b.SubjectCode == StatParams.Subject.SubjectCode).ToList();
            // Single-blank sets count their one blank type. Mixed sets count the scarcest of three
            // types: for the default set, 5 Regular2, 4 Additional1 and 6 Additional2 give min(5,
            // min(4, 6)) = 4.
            return StatParams.Subject.BlankSetType switch
            {
                Scheduler.Core.Enums.BlankSetType.BarcodeAdditional => forSubjects.Count(b => b.BlankType == BlankBarcodeType.Regular2 && b.SubjectCode == StatParams.Subject.SubjectCode),
                Scheduler.Core.Enums.BlankSetType.Voice or Scheduler.Core.Enums.BlankSetType.BarcodeVoice => forSubjects.Count(b => b.BlankType == BlankBarcodeType.Regular1 && b.SubjectCode == StatParams.Subject.SubjectCode),
                Scheduler.Core.Enums.BlankSetType.BarcodeMath => Math.Min(forSubjects.Count(b => b.BlankType == BlankBarcodeType.Regular1), Math.Min(forSubjects.Count(b => b.BlankType == BlankBarcodeType.Additional1), forSubjects.Count(b => b.BlankType == BlankBarcodeType.Additional2))),
                _ => Math.Min(forSubjects.Count(b => b.BlankType == BlankBarcodeType.Regular2), Math.Min(forSubjects.Count(b => b.BlankType == BlankBarcodeType.Additional1), forSubjects.Count(b => b.BlankType == BlankBarcodeType.Additional2))),
            };

        }
    }
}
