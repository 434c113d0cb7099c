/*
 * Checks an activation code supplied by the user against a key derived from the exam module, the
 * scan auditorium and the local station. The key is the XOR of a number built from the exam date
 * and subject and a number built from the auditorium and station codes. It is cached in memory per
 * module and auditorium pair, so later checks skip the three service lookups.
 */
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using Microsoft.Extensions.Caching.Memory;
using Scan.Application.Contracts.Services;

#pragma warning disable 1591

namespace Scan.Application.Services;

internal class ActivationCodeService : IActivationCodeService
{
    private readonly IExamModulesService _examModulesService;
    private readonly IScanAuditoriumService _scanAuditoriumService;
    private readonly ISettingsService _settingsService;
    private readonly IMemoryCache _memoryCache;

    public ActivationCodeService(IExamModulesService examModulesService,
        IScanAuditoriumService scanAuditoriumService,
        ISettingsService settingsService,
        IMemoryCache memoryCache)
    {
        _examModulesService = examModulesService;
        _scanAuditoriumService = scanAuditoriumService;
        _settingsService = settingsService;
        _memoryCache = memoryCache;
    }

    public async Task<bool> VerifyAsync(int examModuleId, int scanAuditoriumExamId, string activationCode)
    {
        var key = await GetKeyAsync(examModuleId, scanAuditoriumExamId);
        // Ordinal, case-sensitive comparison of the raw text; no trimming or normalisation is
        // applied.
        return string.Equals(activationCode, key);
    }

    private async Task<string?> GetKeyAsync(int examModuleId, int scanAuditoriumExamId)
    {
        // The entry is set below without expiration options, so once computed the key stays until
        // the cache evicts it.
        if (_memoryCache.TryGetValue($"examModule_{examModuleId}_{scanAuditoriumExamId}", out var result))
        {
            return result as string;
        }

        ExamModule examModule = await _examModulesService.GetExamModuleAsync(examModuleId);
        Station station = await _settingsService.GetStationAsync();

        var scanAuditorium = await _scanAuditoriumService.GetAsync(scanAuditoriumExamId);

        // Exam date formatted as yyMMdd followed by the subject code padded to two digits; for
        // example, subject 7 appends "07", giving an eight-digit number.
        var exam = int.Parse($"{examModule.ExamDate:yyMMdd}{examModule.SubjectCode:00}");

        //По контекстному кампусу конкатинируем код ППЭ и код станции ,переводим в int
        var shift = int.Parse(scanAuditorium.Code.GetValueOrDefault(0).ToString().PadLeft(4).Replace(" ", "7") +
                              station.StationCode.ToString().PadLeft(4).Replace(" ", "4"));

        // shift joins the auditorium code and the station code, each left-padded to four
        // characters with 7s and 4s; for example, auditorium 12 and station 5 give 7712 and 4445,
        // so shift is 77124445. A missing auditorium code counts as 0 and becomes 7770.
        result = (exam ^ shift).ToString();
        _memoryCache.Set($"examModule_{examModuleId}_{scanAuditoriumExamId}", result);
        return (string?)result;
    }
}
