/*
 * Decrypts KIM packages into memory for one exam module and answers lookups against them.
 * LoadKimsToMemory unwraps each package entry, decrypts it with the system identity as salt,
 * parses it, and stores the whole list in IMemoryCache under "kegeKims_{examModuleId}". ReadKim,
 * FindKim and IsKimLoaded read that same key, so loading must come first; otherwise ReadKim and
 * FindKim throw InvalidOperationException. The cache entry is tied to the scope
 * "examModuleId:{id}", and ClearKimsFromMemory drops it by invalidating that scope.
 */
using System.Text.Json;

using Kege.Application.Contracts.Models;
using Kege.Domain.Shared.Models.Kim;
using Kege.Domain.Shared.Services;

using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;

using Crypto.Application.Contracts.Services;

using Shared.Application.Contracts.Services;

using FullPackage.Domain.Shared.Models;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Kege.Domain.Services;

internal class KimReader : IKimReader
{
    private readonly IKimCreator _kimCreator;
    private readonly ICryptoKimCreator _cryptoKimCreator;
    private readonly ICryptoService _cryptoService;
    private readonly ICacheScopeManager _cacheScopeManager;
    private readonly IMemoryCache _memoryCache;
    private readonly ILogger<KimReader> _logger;

    public KimReader(
        IKimCreator kimCreator,
        ICryptoKimCreator cryptoKimCreator,
        ICryptoService cryptoService,
        ICacheScopeManager cacheScopeManager,
        IMemoryCache memoryCache, ILogger<KimReader> logger)
    {
        _kimCreator = kimCreator;
        _cryptoKimCreator = cryptoKimCreator;
        _cryptoService = cryptoService;
        _cacheScopeManager = cacheScopeManager;
        _memoryCache = memoryCache;
        _logger = logger;
    }

    public void LoadKimsToMemory(IEnumerable<KimPackage> kimPackages, int systemIdentity, int examModuleId)
    {
        try
        {
            _logger.LogDebug($"systemIdentity: {systemIdentity}, examModuleId: {examModuleId}");

            var kims = new List<Kim.Entities.Entity.VoiceKimItem>();
        
            // KIMs from every package are flattened into one list. Any failure aborts the loop
            // before the cache write, so nothing is stored for the module.
            foreach (var k in kimPackages.SelectMany(p => p.Kims))
            {
                var cryptoKim = _cryptoKimCreator.ReadCryptoKim(k.Data);
            
                var decryptedKim = _cryptoService.DecryptWithSalt(cryptoKim.EncryptedKim, systemIdentity);
            
                var kim = _kimCreator.ReadKim(decryptedKim);
                kims.Add(kim);
            }
        
            // This scope name must match the one ClearKimsFromMemory invalidates, or clearing
            // would not reach this entry.
            var cacheOptions = _cacheScopeManager.CreateOptions($"examModuleId:{examModuleId}");
            // Set replaces any list already cached for the same module.
            _memoryCache.Set($"kegeKims_{examModuleId}", kims, cacheOptions);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Ошибка расшифровки интернет-пакета.");
            // The exception is rethrown after logging, so callers still see the original error and
            // stack trace.
            throw;
        }
    }

    public KimStructure ReadKim(int examModuleId, string kimNumber)
    {
        try
        {
            if (!_memoryCache.TryGetValue($"kegeKims_{examModuleId}", out List<Kim.Entities.Entity.VoiceKimItem>? kims))
            {
                throw new InvalidOperationException("КИМ не загружены.");
            }
        
            // Picks the first KIM, in load order, whose registration numbers contain this KIM
            // number.
            var kim = kims.FirstOrDefault(i => i.RegistrationNumbers
                .Any(rn => rn.KimNumber == kimNumber));

            if (kim == null)
            {
                throw new InvalidOperationException("КИМ не загружен");
            }

            var number = kim.RegistrationNumbers
                .FirstOrDefault(bn => bn.KimNumber == kimNumber);

            if (number == null)
            {
                throw new InvalidOperationException("В КИМ не найдены материалы для № " + kimNumber);
            }

            // The metadata is parsed into the structure, then the number, the PDF and the WAV
            // attachments are copied onto it.
            var kimStructure = KegeKimDeserializer.Deserialize(kim.Metadata);
            kimStructure.KimNumber = kimNumber;
            kimStructure.PDF = kim.PdfKim;
            kimStructure.Attachments = kim.VoiceKimWav;

            return kimStructure;
        }
        catch (Exception e)
        {
            _logger.LogError("KIM reading error {0}", e);
            throw;
        }
    }

    /// <summary>
    /// Searches registration numbers across all loaded KIMs. It returns null when none matches,
    /// unlike ReadKim, but it still throws when the module has nothing loaded.
    /// </summary>
    public KegeKimInfo? FindKim(int examModuleId, string brNumber)
    {
        if (!_memoryCache.TryGetValue($"kegeKims_{examModuleId}", out List<Kim.Entities.Entity.VoiceKimItem>? kims))
        {
            throw new InvalidOperationException("КИМ не загружены.");
        }
        
        return kims
            .SelectMany(k => k.RegistrationNumbers)
            .Where(r => r.RegistrationNumber == brNumber)
            .Select(r => new KegeKimInfo
            {
                RegNumber = r.RegistrationNumber,
                KimNumber = r.KimNumber,
                Variant = r.Variant
            })
            .FirstOrDefault();
    }

    public bool IsKimLoaded(int examModuleId)
    {
        // Only the key's presence is checked, not the type of the cached value.
        var found = _memoryCache.TryGetValue($"kegeKims_{examModuleId}", out var kimData);
        return found;
    }

    public void ClearKimsFromMemory(int examModuleId)
    {
        // Removal goes through the scope manager rather than by cache key. It relies on the scope
        // name used in LoadKimsToMemory.
        _cacheScopeManager.Invalidate($"examModuleId:{examModuleId}");
    }
}
