/*
 * Answers per-subject blank questions for this assembly: which blank types a subject's blank set
 * allows, and which form code GetVedType returns. Notifications are not ignored, another subject
 * is accepted, and no form types are required.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using System;
using System.Collections.Generic;

namespace Scan.Domain.Egkr.Dramerix.Services.ScanStatistic
{
    internal class BlankConfiguration : IBlankConfiguration
    {
        public bool IgnoreNotifications
        {
            get { return false; }
        }

        public bool CanBeOtherSubject
        {
            get { return true; }
        }

        /// <summary>
        /// A new empty list is returned on each call, so callers enumerate nothing.
        /// </summary>
        public IEnumerable<FormStationCodes> GetRequiredFormTypes(StatParams args)
        {
            return new List<FormStationCodes>();
        }
        
        /// <summary>
        /// Default allows registration and answer blanks, Voice and Kege allow registration only,
        /// and Written adds additional blanks; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public BlankBarcodeType GetAllowedBlankTypes(Subject subject)
        {
            switch (subject.BlankSetType)
            {
                case BlankSetType.Default:
                    return BlankBarcodeType.BlankRegistration | BlankBarcodeType.BlankAnswers;
                case BlankSetType.Voice:
                case BlankSetType.Kege:
                    return BlankBarcodeType.BlankRegistration;
                case BlankSetType.Written:
                    return BlankBarcodeType.BlankRegistration | BlankBarcodeType.BlankAnswers | BlankBarcodeType.BlankAdditional;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public FormStationCodes GetVedType(Subject subject)
        {
            // A null subject gets the same Forma1302 that Default and Written subjects get.
            if (subject == null) {
                return FormStationCodes.Forma1302;
            }

            switch (subject.BlankSetType)
            {
                case BlankSetType.Voice:
                    return FormStationCodes.Forma13031;
                case BlankSetType.Kege:
                    return FormStationCodes.Forma13033;
                default:
                    return FormStationCodes.Forma1302;
            }

        }
    }
}
