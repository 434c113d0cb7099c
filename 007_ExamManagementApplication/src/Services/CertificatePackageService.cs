/*
 * Stores the region's certificate package: it parses an uploaded package file, checks that its
 * region matches the configured station, and replaces any stored package with the new one inside a
 * transaction. It also reads the stored package, deletes it, and returns the stored certificates
 * as X509Certificate2 objects. The class serves both the application contract and the domain
 * ICertificatePackageService, and callers of either interface see the same database state.
 */
using AutoMapper;
using ExamManagement.Application.Contracts.Models;
using ExamManagement.Application.Contracts.Services;
using ExamManagement.Ef;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Repository.Ef;
using ExamManagement.Domain.Shared.Exceptions;
using System.Security.Cryptography.X509Certificates;

namespace ExamManagement.Application.Services;

internal class CertificatePackageService : ICertificatePackageService, Domain.Shared.Services.ICertificatePackageService
{
    private readonly ExamManagement.Domain.Shared.Services.ICertificatePackageParser _certificatePackageParser;
    private readonly ILogger<CertificatePackageService> _logger;
    private readonly IMapper _mapper;
    private readonly IRepository<ExamManagementDbContext> _repository;
    private readonly ISettingsService _settingsService;

    public CertificatePackageService(
        IRepository<ExamManagementDbContext> repository,
        ISettingsService settingsService,
        ExamManagement.Domain.Shared.Services.ICertificatePackageParser certificatePackageParser,
        IMapper mapper,
        ILogger<CertificatePackageService> logger
    )
    {
        _repository = repository;
        _settingsService = settingsService;
        _certificatePackageParser = certificatePackageParser;
        _mapper = mapper;
        _logger = logger;
    }

    public async Task<CertPackage?> GetAsync()
    {
        return await _repository.ExecuteAsync(async ctx =>
        {
            var certPackageEntity = await ctx.CertificatePackages
                .Include(c => c.Certificates)
                .FirstOrDefaultAsync();

            return _mapper.Map<CertPackage?>(certPackageEntity);
        });
    }

    /// <summary>
    /// The steps run in order: the station must be configured, the file is parsed, and the
    /// package's region code must equal the station's. Only then is the package written. Errors are
    /// logged and rethrown with their stack intact.
    /// </summary>
    public async Task<CertPackage?> SaveAsync(byte[] file, string fileName)
    {
        ExamManagement.Domain.Shared.Entities.CertificatePackage packageEntity;
        try
        {
            var station = await _settingsService.GetStationAsync();
            if (station == null)
            {
                throw new InvalidOperationException("Не заданы реквизиты станции.");
            }
            var package = await _certificatePackageParser.ParseAsync(file, fileName);
            if (package.RegionCode != station.RegionCode)
            {
                throw new WrongRegionException(fileName);
            }
            packageEntity = _mapper.Map<ExamManagement.Domain.Shared.Entities.CertificatePackage>(package);

            return await _repository.ExecuteAsync(async ctx =>
            {
                // The delete and the insert run inside one transaction. If anything throws before
                // CommitAsync, disposing the transaction rolls it back, so the old package is
                // kept.
                var tran = await ctx.Database.BeginTransactionAsync();
                try
                {
                    // The package is loaded with its certificates so that EF Core tracks the child
                    // rows when the package is removed.
                    var existPackage = await ctx.CertificatePackages
                        .Include(c => c.Certificates)
                        .FirstOrDefaultAsync();

                    if (existPackage is not null)
                    {
                        ctx.Remove(existPackage);
                        // The old package is deleted and saved before the new one is added, so at
                        // most one package is stored. GetAsync relies on this when it takes the
                        // first row.
                        await ctx.SaveChangesAsync();
                    }

                    await ctx.CertificatePackages.AddAsync(packageEntity);
                    await ctx.SaveChangesAsync();
                    await tran.CommitAsync();
                    return _mapper.Map<CertPackage>(packageEntity);
                }
                finally
                {
                    if (tran is not null)
                    {
                        await tran.DisposeAsync();
                    }
                }
            });
        }
        catch (WrongRegionException)
        {
            // Path.GetFileName strips any directory part, so the log shows only the file name.
            var fName = Path.GetFileName(fileName);
            _logger.LogError($"Ошибка при загрузке пакета сертификатов {fName}: несоответствие кода региона");
            throw;
        }
        catch (CertificatePackageExpiredException)
        {
            var fName = Path.GetFileName(fileName);
            _logger.LogError($"Ошибка при загрузке пакета сертификатов {fName}: срок действия сертификата специалиста РЦОИ истек");
            throw;
        }
        catch (Exception e)
        {
            // Only the message is logged here; the rethrow keeps the full exception for the
            // caller.
            _logger.LogError(e.Message);
            throw;
        }
    }

    /// <summary>
    /// Reads the whole file into memory and passes on only its name, which the parser and the error
    /// logs receive.
    /// </summary>
    public async Task<CertPackage?> SaveAsync(string fullFileName)
    {
        var data = await File.ReadAllBytesAsync(fullFileName);
        return await SaveAsync(data, Path.GetFileName(fullFileName));
    }

    /// <summary>
    /// Does nothing when no package is stored.
    /// </summary>
    public async Task DeleteAsync()
    {
        await _repository.ExecuteAsync(async ctx =>
        {
            var existPackage = await ctx.CertificatePackages.Include(c => c.Certificates).FirstOrDefaultAsync();
            if (existPackage is not null)
            {
                ctx.Remove(existPackage);
                await ctx.SaveChangesAsync();
            }
        });
    }

    public async Task<List<X509Certificate2>> GetCertificatesAsync()
    {
        // Every stored certificate row is returned without filtering by package. Each byte array
        // is loaded into an X509Certificate2, which throws a CryptographicException if the data is
        // not a valid certificate.
        return await _repository.ExecuteAsync(async ctx => ((await ctx.Certificates.Select(c => c.Data).ToListAsync())
            .Select(d => new X509Certificate2(d))).ToList());
    }
}
