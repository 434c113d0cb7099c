/*
 * Lists which scanning statistics to show for an ordinary auditorium, split into blank counts,
 * work counts and warnings. Blank counts start with the total and grow with each allowed blank
 * type flag, then add form entries chosen by the subject's blank set type. Warnings start from a
 * fixed list that the allowed blank types trim and the module type extends.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Services;
using Scan.Domain.Services.ScanStatistic.StatsBuilders;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Enums;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using System.Collections.Generic;

namespace Scan.Domain.Egkr.Dramerix.Services.ScanStatistic
{
    internal class AuditoriumStatsBuilder : StatsBuilderBase, IAuditoriumStatsBuilder
    {
        /// <summary>
        /// For example, with Registration|Answers|Additional flags and a Written subject, the
        /// result is Total, CardRegistration, Answers, the four additional-blank entries, then
        /// Forma15 and Forma151: nine entries in all.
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
            
            // Only Voice, Kege and Default have their own case. Written and any other type fall to
            // the default branch, which adds both Forma15 and Forma151.
            switch (subject.BlankSetType)
            {
                case BlankSetType.Voice:
                    resultList.Add(ScanStats.Forma15R);
                    break;
                case BlankSetType.Kege:
                    resultList.Add(ScanStats.Forma15R15);
                    break;
                case BlankSetType.Default:
                    resultList.Add(ScanStats.Forma15);
                    break;
                default:
                    resultList.Add(ScanStats.Forma15);
                    resultList.Add(ScanStats.Forma151);
                    break;
            }

            return resultList;
        }

        /// <summary>
        /// Returns a new fixed list with the good and bad grasp entries on each call.
        /// </summary>
        public override List<ScanStats> GetWorkStats(ModuleType moduleType, Subject subject)
        {
            return new List<ScanStats>()
            {
                ScanStats.GoodGrasp,
                ScanStats.BadGrasp
            };
        }

        /// <summary>
        /// The list is built anew on each call, so the removal and the addition below never affect
        /// a list another caller holds.
        /// </summary>
        public override List<ScanStats> GetWarningStats(ModuleType moduleType, Subject subject, BlankBarcodeType allowedBlankTypes)
        {
            List<ScanStats> commonStats = new List<ScanStats>()
            {
                ScanStats.WrongGrasp,
                ScanStats.NotIdentified,
                ScanStats.NoBarcode,
                ScanStats.WrongBarcode,
                ScanStats.FStationNotEqualDatamatrix,
                ScanStats.StationNotEqual,
                ScanStats.PPEColourSeriaForm2,
                ScanStats.PPEColourIdentification,
                ScanStats.PPEColourForm1,
                ScanStats.BlankDublicateBarcodes,
                ScanStats.BlankOriginalMissed,
            };

            // Определяем дополнительные бланки в общей статистике только если они есть в аудитории. Если их нет - не оторбажаем показатель в статистике
            if (!allowedBlankTypes.HasFlag(BlankBarcodeType.BlankAdditional))
            {
                // Problematic statistics are related to additional blanks
                commonStats.RemoveAll(s => s == ScanStats.FStationNotEqualDatamatrix);
            }

            // If you do not check for other sheets when scanning then do not add this statistics field
            #region Условия
            if ( moduleType != ModuleType.RPIScanning2018 )
            {
                // This is appended after the removal, so for any module other than RPIScanning2018
                // the last warning entry is OtherSheetRecognized. For example, with no additional
                // blanks and another module, the eleven starting entries lose one and gain one,
                // leaving eleven.
                commonStats.Add(ScanStats.OtherSheetRecognized);
            } 
            #endregion

            return commonStats;
        }
    }
}
