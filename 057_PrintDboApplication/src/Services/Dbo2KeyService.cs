/*
 * Manages the one active ДБО №2 access key for this workstation. UploadAsync reads a key file
 * through the serializer and checks its region, station and computer hash against the local
 * station. It then, in one transaction, marks all non-deleted keys deleted and inserts the new
 * one, and returns the result of GetKeyAsync. GetKeyAsync finds the non-deleted key for this
 * station and computer, then counts allocated numbers per blank kind and available numbers,
 * meaning those not in the print register list and not yet in a print request for that key.
 * CleanAsync removes every key row.
 */
using System.Security;
using Kim.Extension;
using AutoMapper;
using Kim.Common.Infrastructure.Dbo2;
using Kim.Common.Infrastructure.Enums.Common;
using Kim.Serializer.Serializer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using PrintDbo.Application.Contracts.Enums;
using ExamManagement.Application.Contracts.Services;
using PrintDbo.Application.Contracts.Models;
using PrintDbo.Application.Contracts.Services;
using PrintDbo.Domain.Shared.Entities;
using Dbo2Key = PrintDbo.Application.Contracts.Models.Dbo2Key;
using PrintDbo.Ef;
using Repository.Ef;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace PrintDbo.Application.Services;

/// <summary>
/// Сервис ключа ДБО №2.
/// </summary>
class Dbo2KeyService : IDbo2KeyService
{
    private readonly ISettingsService _settingsService;

    private readonly IComputerInfoService _computerInfoService;

    private readonly IRepository<PrintDboContext> _repository;

    private readonly IBSerializer _serializer;

    private readonly IPrintRegisterService _printRegisterService;

    private readonly IOptions<ApplicationOptions>? _options;

    private readonly IMapper _mapper;

    private readonly ILogger<Dbo2KeyService> _logger;

    public Dbo2KeyService(
        ISettingsService settingsService,
        IComputerInfoService computerInfoService,
        IRepository<PrintDboContext> repository,
        IBSerializer serializer,
        IPrintRegisterService printRegisterService,
        IOptions<ApplicationOptions> options,
        IMapper mapper,
        ILogger<Dbo2KeyService> logger
    )
    {
        _settingsService = settingsService;
        _computerInfoService = computerInfoService;
        _repository = repository;
        _serializer = serializer;
        _printRegisterService = printRegisterService;
        _options = options;
        _mapper = mapper;
        _logger = logger;
    }

    /// <summary>
    /// Возвращает информацию о текущем ключе ДБО2
    /// </summary>
    /// <returns>Информация о ключе</returns>
    public async Task<Dbo2Key?> GetKeyAsync()
    {
        // Station and computer hash are read before entering the repository call, and the query
        // filters below use them.
        var station = await _settingsService.GetStationAsync();

        var cuHash = await _computerInfoService.GetComputerUniqueHashAsync();

        return await _repository.ExecuteAsync(async ctx =>
        {
            // UploadAsync soft-deletes older keys, so normally at most one row matches; if several
            // do, the first returned is used.
            var key = await ctx.Dbo2Keys
                .Where(k => !k.IsDeleted)
                .Where(k => k.RegionCode == station.RegionCode)
                .Where(k => k.StationCode == station.StationCode)
                .Where(k => k.ComputerUniqueHash == cuHash)
                .FirstOrDefaultAsync();

            // A null result means no usable key for this station and computer; callers see the
            // same null when no key was uploaded at all.
            if (key == null)
            {
                return null;
            }

            // Flattens every number from every print request of this key into memory, keeping the
            // blank kind, so printed numbers are matched per kind below.
            var printedKeysQuery = await ctx.Dbo2PrintRequests
                .Where(r => r.Dbo2KeyId == key.Id)
                .SelectMany(r => r.Numbers)
                .Select(n => new { n.BlankKind, n.Number })
                .ToArrayAsync();

            // The print register list is chosen by the key's wave type; a number found here counts
            // as used whatever its blank kind.
            var previosnumbers = await _printRegisterService.ReadDbo2NumberList(
                new()
                {
                    IsStandardWaveType = key.IsStandardWaveType,
                    Options = _options?.Value,
                }
            );

            // If the key has no numbers, the grouping below yields no groups and the method
            // returns null even though the key exists.
            var numbers = await ctx.Dbo2Numbers
                .Where(x => x.Dbo2KeyId == key.Id)
                .ToArrayAsync();

            // Example: 10 Default numbers, 3 of them in Default print requests and 2 others in
            // previosnumbers gives AllocatedCount 10 and AvailableCount 5; a number printed only
            // as China does not reduce the Default count.
            return numbers
                .GroupBy(n => n.Dbo2Key, n => n)
                .Select(g => new Dbo2Key
                {
                    Id = g.Key.Id,
                    FileName = g.Key.FileName,
                    IsStandardWaveType = g.Key.IsStandardWaveType,
                    AllocatedCount = g.Count(i => i.BlankKind == BlankKind.Default),
                    AvailableCount = g.Where(x => !previosnumbers.Contains(x.Number))
                        .Count(
                            i =>
                                i.BlankKind == BlankKind.Default
                                && printedKeysQuery
                                    .Where(p => p.BlankKind == BlankKind.Default)
                                    .All(p => p.Number != i.Number)
                        ),
                    ChinaAllocatedCount = g.Count(i => i.BlankKind == BlankKind.China),
                    ChinaAvailableCount = g.Where(x => !previosnumbers.Contains(x.Number))
                        .Count(
                            i =>
                                i.BlankKind == BlankKind.China
                                && printedKeysQuery
                                    .Where(p => p.BlankKind == BlankKind.China)
                                    .All(p => p.Number != i.Number)
                        ),
                })
                .FirstOrDefault();
        });
    }

    /// <summary>
    /// Загружает ключ доступа к ДБО №2
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    public async Task<UploadKeyResult> UploadAsync(string fileName)
    {
        // Only the name part is stored and returned, on both success and failure.
        var fn = Path.GetFileName(fileName);

        try
        {
            var key = await LoadKeyAsync(fileName);

            if (key == null)
            {
                throw new InvalidOperationException($"Неверный формат ключа ДБО№2: {fileName}");
            }

            _logger.LogInformation(
                $"Загрузка ключа ДБО2: {fileName}. {(key.IsStandartWaveType ? "основной" : "апробационный")}"
            );

            // Verification runs before any database write, so a mismatched key leaves the stored
            // keys untouched.
            await VerifyKeyAsync(key);

            var dbo2key = _mapper.Map<PrintDbo.Domain.Shared.Entities.Dbo2Key>(key);
            dbo2key.UploadDate = DateTime.Now;
            dbo2key.FileName = fn;

            await _repository.ExecuteAsync(async ctx =>
            {
                // The transaction makes the soft-delete and the insert commit together; if either
                // save throws, the transaction is disposed without commit.
                await using var tran = await ctx.Database.BeginTransactionAsync();
                var previousKeys = await ctx.Dbo2Keys
                    .Where(k => !k.IsDeleted)
                    .ToListAsync();

                if (previousKeys.Any())
                {
                    // Old keys are only flagged, not removed, so their rows stay in the table.
                    previousKeys.ForEach(k =>
                    {
                        k.IsDeleted = true;
                    });

                    await ctx.SaveChangesAsync();
                }

                await ctx.Dbo2Keys.AddAsync(dbo2key);
                await ctx.SaveChangesAsync();

                await tran.CommitAsync();
            });

            // Re-reading through GetKeyAsync returns counts for the newly stored key, or null if
            // it has no numbers.
            var currentKey = await GetKeyAsync();

            return new UploadKeyResult
            {
                FileName = fn,
                Success = true,
                Key = currentKey,
            };
        }
        catch (Exception ex)
        {
            // Any failure from loading, verifying or saving ends here, and the caller gets Success
            // false with the exception message as Reason instead of an exception.
            _logger.LogError(ex, $"Произошла ошибка при загрузке ключа доступа к ДБО №2.");

            return new UploadKeyResult
            {
                Success = false,
                FileName = fn,
                Reason = ex.Message
            };
        }
    }

    public async Task CleanAsync()
    {
        // Bulk delete of every key row, including soft-deleted ones, run directly in the database
        // without loading entities.
        await _repository.ExecuteAsync(ctx => ctx.Dbo2Keys.ExecuteDeleteAsync());
    }

    private async Task<Dbo2KeyDto?> LoadKeyAsync(string fileName)
    {
        Dbo2KeyDto? key;

        try
        {
            // The file is opened read-only and closed when the method leaves this block.
            await using var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

            key = await _serializer.DeserializeAsync<Dbo2KeyDto>(fs);

            if (key == null)
            {
                // A null result is turned into an exception so it reaches the same catch as a
                // parse failure.
                throw new Exception();
            }

            return key;
        }
        catch (Exception)
        {
            // Every failure, including a missing file or an IO error, becomes FormatError; the
            // original exception is discarded.
            throw new InvalidOperationException(Dbo2KeyLoadStatus.FormatError.GetDescription(", "));
        }
    }

    private async Task VerifyKeyAsync(Dbo2KeyDto key)
    {
        var station = await _settingsService.GetStationAsync();

        var cuHash = await _computerInfoService.GetComputerUniqueHashAsync();

        // Checks run in a fixed order of region, station, then computer hash, and only the first
        // mismatch is reported.
        if (station.RegionCode != key.RegionCode)
        {
            throw new InvalidOperationException(Dbo2KeyLoadStatus.RegionError.GetDescription(", "));
        }

        if (station.StationCode != key.StationCode)
        {
            throw new InvalidOperationException(Dbo2KeyLoadStatus.StationError.GetDescription(", "));
        }

        if (cuHash != key.ComputerUniqueHash)
        {
            throw new InvalidOperationException(Dbo2KeyLoadStatus.RegistrationError.GetDescription(", "));
        }
    }
}
