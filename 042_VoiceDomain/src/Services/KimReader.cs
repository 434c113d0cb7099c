/*
 * Decrypts exam material packages and keeps the results in memory for each exam module, then looks
 * items up in them. LoadKimsToMemory turns every entry of every package into a VoiceKimItem: it
 * reads the wrapper, decrypts it with the system identity as salt and parses the result. It then
 * stores the whole list under the cache key "vKims_" plus the module id. ClearKimsFromMemory,
 * IsKimLoaded, FindKim and ReadKim all use that same key, so they work only after a successful
 * load for the same module.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AutoMapper;
using Crypto.Application.Contracts.Services;
using FullPackage.Domain.Shared.Models;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Entities.Entity;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;
using Voice.Domain.Shared.Models;
using Voice.Domain.Shared.Models.Kim;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Services;

internal class KimReader : IKimReader
{
    private readonly ICryptoKimCreator _cryptoKimCreator;
    private readonly ICryptoService _cryptoService;
    private readonly IKimCreator _kimCreator;
    private readonly ICacheScopeManager _cacheScopeManager;
    private readonly ILogger<KimReader> _logger;
    private readonly IMemoryCache _memoryCache;
    private readonly IMapper _mapper;

    public KimReader(ICryptoService cryptoService, ICryptoKimCreator cryptoKimCreator, IKimCreator kimCreator,
        ICacheScopeManager cacheScopeManager, IMemoryCache memoryCache, IMapper mapper, ILogger<KimReader> logger)
    {
        _cryptoService = cryptoService;
        _cryptoKimCreator = cryptoKimCreator;
        _kimCreator = kimCreator;
        _cacheScopeManager = cacheScopeManager;
        _memoryCache = memoryCache;
        _mapper = mapper;
        _logger = logger;
    }

    public void LoadKimsToMemory(IEnumerable<KimPackage> kimPackages, int systemIdentity, int examModuleId)
    {
        try
        {
            _logger.LogDebug($"systemIdentity: {systemIdentity}, examModuleId: {examModuleId}");
            var voiceKims = new List<VoiceKimItem>();

            // Items from all packages are joined in package order; that order later decides which
            // item wins when several match a lookup.
            foreach (var kim in kimPackages.SelectMany(p => p.Kims))
            {
                var cryptoKim = _cryptoKimCreator.ReadCryptoKim(kim.Data);
                var decryptedKim = _cryptoService.DecryptWithSalt(cryptoKim.EncryptedKim, systemIdentity);

                var kimItem = _kimCreator.ReadKim(decryptedKim);

                voiceKims.Add(kimItem);
            }

            // Options come from the cache scope manager under a per-module scope name, which ties
            // the entry's lifetime to that module.
            var cacheOptions = _cacheScopeManager.CreateOptions($"examModuleId:{examModuleId}");
            // The list is stored only after every entry decrypted, so one failure leaves any
            // earlier entry for this module in place.
            _memoryCache.Set($"vKims_{examModuleId}", voiceKims, cacheOptions);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка расшифровки интернет-пакета.");
            // throw; keeps the original stack trace after the error is logged.
            throw;
        }
    }

    public void ClearKimsFromMemory(int examModuleId)
    {
        _memoryCache.Remove($"vKims_{examModuleId}");
    }

    public bool IsKimLoaded(int examModuleId)
    {
        return _memoryCache.TryGetValue($"vKims_{examModuleId}", out _);
    }

    public VoiceKimInfo FindKim(int examModuleId, string brNumber)
    {
        // Lookups throw when the module was never loaded, and return null when it was loaded but
        // has no match.
        if (!_memoryCache.TryGetValue($"vKims_{examModuleId}", out List<VoiceKimItem> kimss))
            throw new InvalidOperationException("КИМ не загружены.");

        // Matching is by registration number, and the first item in load order that holds it is
        // used.
        var kim = kimss.FirstOrDefault(k => k.RegistrationNumbers.Any(rn => rn.RegistrationNumber == brNumber));
        if (kim == null) return null;
        
        var kimNumber = kim.RegistrationNumbers.First(rn => rn.RegistrationNumber == brNumber);

        return new VoiceKimInfo
        {
            RegNumber = kimNumber.RegistrationNumber,
            KimNumber = kimNumber.KimNumber,
            Variant = kimNumber.Variant,
            HasWav = kim.VoiceKimWav.Any()
        };
    }

    public VoiceKimStructure ReadKim(int examModuleId, string kimNumber)
    {
        try
        {
            var sw = new Stopwatch();
            sw.Start();
            #region --- Try Get KIM From Cache ---

            if (!_memoryCache.TryGetValue($"vKims_{examModuleId}", out List<VoiceKimItem> vKims))
                throw new InvalidOperationException("КИМ не загружены.");

            // ReadKim matches on the exam material number, not the registration number used by
            // FindKim.
            var kim = vKims.FirstOrDefault(i =>
                i.RegistrationNumbers.Any(rn => rn.KimNumber == kimNumber));
            if (kim == null)
                throw new InvalidOperationException("КИМ не загружен");
            var reg = kim.RegistrationNumbers.FirstOrDefault(bn => bn.KimNumber == kimNumber);
            if (reg == null)
                throw new InvalidOperationException($"В КИМ не найдены материалы для № {kimNumber}");

            #endregion

            var result = new VoiceKimStructure
            {
                KimNumber = kimNumber,
                Pdf = kim.PdfKim,
                KimAudio = _mapper.Map<List<KimAudio>>(kim.VoiceKimWav),
            };

            // The parsed metadata is mapped onto the already built result, so AutoMapper fills its
            // remaining properties without replacing the object.
            var metaData = MetaDataService.Instance(kim.Metadata).Data;

            result = _mapper.Map(metaData, result);

            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError("KIM reading error {0}", ex);
            throw;
        }
    }
}
