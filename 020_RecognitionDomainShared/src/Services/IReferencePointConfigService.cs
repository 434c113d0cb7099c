/*
 * Looks up the configured reference-point angles for one page of a blank type and subtype.
 */
using Kim.Common.Infrastructure.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recognition.Domain.Shared.Services
{
    public interface IReferencePointConfigService
    {
        Task<List<int>> GetAnglesAsync(BlankBarcodeType blankType, FormStationCodes blankSubType, int pageNo);
    }
}
