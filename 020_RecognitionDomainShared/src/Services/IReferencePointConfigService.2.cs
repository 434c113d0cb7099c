/*
 * Declares an asynchronous lookup of the configured angle list for a given blank type, sub-type
 * and page number.
 */
using Kim.Common.Infrastructure.Enums;
using Recognition.Domain.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Recognition.Domain.Shared.Services
{
    public interface IReferencePointConfigService
    {
        Task<List<int>> GetAnglesAsync(BlankBarcodeType blankType, FormStationCodes blankSubType, int pageNo);
    }
}
