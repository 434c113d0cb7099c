/*
 * Pairs a blank type, sub-type and page number with a list of integer angles, the same three keys
 * GetAnglesAsync takes.
 */
using Kim.Common.Infrastructure.Enums;
using System.Collections.Generic;

namespace Recognition.Domain.Shared.Models
{
    public class ReferencePointConfig
    {
        public BlankBarcodeType BlankType { get; set; }
        public FormStationCodes BlankSubType { get; set; }
        public int PageNo { get; set; }
        public List<int> Angles { get; set; }
    }
}
