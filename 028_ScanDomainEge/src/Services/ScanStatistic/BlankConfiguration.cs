/*
 * Answers per-subject configuration questions for scan statistics: which form types must be
 * present for an auditorium code, and which blank barcode types a blank set may carry. Both are
 * fixed lookups on the subject's BlankSetType, and the form types also depend on the auditorium
 * code. Notifications are never ignored, and a blank may belong to another subject.
 */
using ExamManagement.Domain.Shared.Enums;
using Kim.Common.Infrastructure.Enums;
using Scan.Domain.Shared.Contracts.ScanStatistic;
using Scan.Domain.Shared.Models;
using Scheduler.Core.Entities;
using Scheduler.Core.Enums;
using System;
using System.Collections.Generic;
using Scan.Domain.Shared.Enums;

namespace Scan.Domain.Ege.Services.ScanStatistic;

class BlankConfiguration : IBlankConfiguration
{
    public bool IgnoreNotifications => false;

    public bool CanBeOtherSubject => true;

    /// <summary>
    /// Returns a new list on each call. The Staff auditorium gets a set-specific list and the Test
    /// auditorium always gets an empty one. Any other code gets Created_120_4 unless the set is
    /// Poly, which leaves the list empty. Example: an ordinary auditorium with a Brief set returns
    /// just Created_120_4.
    /// </summary>
    public IEnumerable<FormStationCodes> GetRequiredFormTypes(StatParams args)
    {
        var requredTypes = new List<FormStationCodes>();
        switch (args.AuditoriumCode)
        {
            case (int)AuditoriumCodes.Staff:
                {
                    switch (args.Subject.BlankSetType)
                    {
                        case BlankSetType.Brief:
                            {
                                requredTypes.AddRange(new[] 
                                { 
                                    FormStationCodes.DataEntry_70,  
                                    FormStationCodes.Scan_140_13,
                                    FormStationCodes.ResultsAcceptanceStation140_130
                                });
                            }break;
                        case BlankSetType.Poly:
                            {
                                requredTypes.AddRange(new[]
                                {
                                    FormStationCodes.DataEntry_50,
                                    FormStationCodes.DataEntry_70,
                                    FormStationCodes.Created_120_4,

                                    FormStationCodes.Scan_140_11,
                                    FormStationCodes.ResultsAcceptanceStation140_110
                                });
                            }break;
                        // Ordinary, BasicMath and every other set that is neither Brief nor Poly
                        // share this staff list.
                        default:
                            {
                                requredTypes.AddRange(new[]
                                {
                                    FormStationCodes.DataEntry_70,
                                    FormStationCodes.Marked_140_1,
                                    FormStationCodes.Merge_130_2
                                });
                            }
                            break;
                    }
                }
                return requredTypes;
            case (int)AuditoriumCodes.Test:
                {
                    return requredTypes;
                }
        }

        if (args.Subject.BlankSetType != BlankSetType.Poly)
        {
            requredTypes.Add(FormStationCodes.Created_120_4);
        }

        return requredTypes;
    }

    /// <summary>
    /// Blank types are flags combined with |, and the stats builders test them with HasFlag. Set
    /// types not listed throw an ArgumentOutOfRangeException with no parameter name.
    /// </summary>
    public BlankBarcodeType GetAllowedBlankTypes(Subject subject)
    {
        switch (subject.BlankSetType)
        {
            case BlankSetType.Ordinary:
            case BlankSetType.BasicMath: // the schedule's name of the set
                {
                    return BlankBarcodeType.FormNumber | BlankBarcodeType.BlankNumber;
                }
            case BlankSetType.Brief:
            case BlankSetType.Poly:
            case BlankSetType.Kege:
            case BlankSetType.Voice:
                {
                    return BlankBarcodeType.FormNumber;
                }
            case BlankSetType.Training:
            case BlankSetType.Written:
                {
                    return BlankBarcodeType.Datamatrix_1
                           | BlankBarcodeType.Datamatrix_2
                           | BlankBarcodeType.Datamatrix_3
                           | BlankBarcodeType.FormNumber
                           | BlankBarcodeType.BlankNumber;
                }
            default:
                throw new ArgumentOutOfRangeException();

        }
    }
}
