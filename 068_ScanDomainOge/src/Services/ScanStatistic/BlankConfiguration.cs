/*
 * Supplies the OGE rules for which forms an auditorium must provide, which blank barcode types a
 * subject allows, and which statement format applies. Notifications are never ignored, and blanks
 * may belong to another subject. Auditorium codes 7777 and 10000 are handled separately, the same
 * codes the notification service branches on.
 */
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using System.Collections.Generic;

namespace Scan.Domain.Oge.Services.ScanStatistic
{
    /// <summary>
    /// Конфигурация аудиторий ОГЭ
    /// </summary>
    internal class BlankConfiguration : IBlankConfiguration
    {
        /// <summary>
        /// Игнорировать уведомления
        /// </summary>
        public bool IgnoreNotifications => false;

        /// <summary>
        /// Может быть по другому предмету
        /// </summary>
        public bool CanBeOtherSubject => true;


        /// <summary>
        /// Печатать бланки в зависимости от типа аудитории
        /// </summary>
        public IEnumerable<FormStationCodes> GetRequiredFormTypes(StatParams args)
        {
            var result = new List<FormStationCodes>();
            // Code 7777 needs one staff form chosen by blank set. Code 10000 needs none. Any other
            // auditorium needs RBP1302A13 only when ScanInAuditory is set, and nothing otherwise.
            switch (args.AuditoriumCode)
            {
                case 7777:
                    switch (args.Subject.BlankSetType)
                    {
                        case BlankSetType.Voice:
                            result.Add(FormStationCodes.RBP1302A11);
                            break;
                        case BlankSetType.BarcodeVoice:
                            result.Add(FormStationCodes.RBP1302A33Main);
                            break;
                        default:
                            //для всех остальных 
                            result.Add(FormStationCodes.RBP1302A1);
                            break;
                    }
                    break;

                // Returns the still-empty list straight away.
                case 10000:
                    return result;
                default:
                    if (args.ScanInAuditory)
                    {
                        result.Add(FormStationCodes.RBP1302A13);
                    }
                    break;
            }
            return result;
        }


        /// <summary>
        /// Получить допустимые типы бланков
        /// </summary>
        public BlankBarcodeType GetAllowedBlankTypes(Subject subject)
        {
            // The result is a flag set. The two voice sets allow only Regular1, BarcodeAdditional
            // allows only Regular2, and the remaining sets combine one regular type with all three
            // Additional types.
            switch (subject.BlankSetType)
            {
                case BlankSetType.Voice:
                case BlankSetType.BarcodeVoice:
                    return BlankBarcodeType.Regular1;


                case BlankSetType.BarcodeAdditional:
                    return BlankBarcodeType.Regular2;




                // BarcodeMath differs from the default only in using Regular1 instead of Regular2.
                case BlankSetType.BarcodeMath:
                    return BlankBarcodeType.Regular1 | BlankBarcodeType.Additional1 | BlankBarcodeType.Additional2 | BlankBarcodeType.Additional3;

                default:
                    return BlankBarcodeType.Regular2 | BlankBarcodeType.Additional1 | BlankBarcodeType.Additional2 | BlankBarcodeType.Additional3;
            }
        }

        /// <summary>
        /// Получить формат ЭД
        /// </summary>
        public FormStationCodes GetVedType(Subject subject)
        {
            // A null subject falls back to RBP1302A1, the same value every non-Voice blank set
            // gets.
            if (subject == null)
                return FormStationCodes.RBP1302A1;
            return subject.BlankSetType == BlankSetType.Voice ? FormStationCodes.RBP1302A11 : FormStationCodes.RBP1302A1;
        }
    }
}
