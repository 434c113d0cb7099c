/*
 * Lists the statistics shown for test scans. Blank counts use the same flag checks as the
 * auditorium builder but add no form entries by blank set type, and work counts are the good and
 * bad grasp pair. Warnings are a fixed list, with OtherSheetRecognized appended for modules other
 * than RPIScanning2018.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;
using System.Collections.Generic;

namespace Scan.Domain.Egkr.Dramerix.Services.ScanStatistic
{
    internal class TestStatsBuilder : StatsBuilderBase, ITestStatsBuilder
    {
        /// <summary>
        /// For example, Registration|Answers flags give Total, CardRegistration and Answers, three
        /// entries, while adding the Additional flag raises the count to seven.
        /// </summary>
        public override List<ScanStats> GetBlankStats(ModuleType moduleType, BlankBarcodeType allowedBlankTypes, Subject subject)
        {
            List<ScanStats> resultList = new List<ScanStats>()
            {
                ScanStats.Total
            };

            // Checking if there are card blanks
            if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankRegistration))
            {
                resultList.Add(ScanStats.CardRegistration);
            }

            // Checking if there are answer forms
            if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankAnswers))
            {
                resultList.Add(ScanStats.Answers);
            }

            // Checking if there are additional response forms
            if (allowedBlankTypes.HasFlag(BlankBarcodeType.BlankAdditional))
            {
                resultList.Add(ScanStats.BlanksA4A5);
                resultList.Add(ScanStats.AdditionalA4);
                resultList.Add(ScanStats.AdditionalA5);
                resultList.Add(ScanStats.A4Back);
            }

            return resultList;
        }

        public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
        {
            return new List<ScanStats>()
            {
                ScanStats.GoodGrasp,
                ScanStats.BadGrasp
            };
        }

        public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject, BlankBarcodeType allowedBlankTypes)
        {
            // Compared with the auditorium list, this one includes SeriaNotEqual and leaves out
            // WrongGrasp, FStationNotEqualDatamatrix and BlankOriginalMissed, and blank type flags
            // remove no entry.
            List<ScanStats> commonStats = new List<ScanStats>()
            {
                ScanStats.NotIdentified,
                ScanStats.NoBarcode,
                ScanStats.SeriaNotEqual,
                ScanStats.StationNotEqual,
                ScanStats.PPEColourSeriaForm2,
                ScanStats.PPEColourIdentification,
                ScanStats.PPEColourForm1,
                ScanStats.BlankDublicateBarcodes
            };

            // If you do not check for other sheets when scanning then do not add this statistics field
            #region Условия
            if (moduleType != ModuleType.RPIScanning2018)
            {
                // With RPIScanning2018 the list stays at eight entries; any other module gives
                // nine, ending with OtherSheetRecognized.
                commonStats.Add(ScanStats.OtherSheetRecognized);
            }
            #endregion

            return commonStats;
        }
    }
}
