/*
 * Decrypts an incoming package once and keeps the decrypted bytes in a memory cache keyed by exam
 * module id, so later reads only parse them. LoadKimToMemory parses the container, decrypts it
 * using systemIdentity, and stores the result with options from ICacheScopeManager. ReadKim parses
 * the cached bytes and returns the first voice entry as an OggFile. ClearKimFromMemory invalidates
 * the entry through the scope manager, and all three use the key built by GetCashKey.
 */
using FullPackage.Domain.Shared.Models;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Crypto.Interfaces;
using Kim.Entities.Entity;
using Kim.Integrations.KimInterface;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;


namespace Audio.Domain.Shared.Services
{

    public class KimReader : IKimReader
    {

        private readonly ICryptoService _cryptoService;
        private readonly ICryptoKimCreator _cryptoKimCreator;
        private readonly IKimCreator _kimCreator;
        private readonly ILogger<KimReader> _logger;
        private readonly IMemoryCache _memoryCache;
        private readonly ICacheScopeManager _cacheScopeManager;

        public KimReader(
            ICryptoService cryptoService,
            ICryptoKimCreator cryptoKimCreator,
            IKimCreator kimCreator,
            ICacheScopeManager cacheScopeManager,
            IMemoryCache memoryCache,
            ILogger<KimReader> logger)
        {
            _cryptoService = cryptoService;
            _cryptoKimCreator = cryptoKimCreator;
            _cacheScopeManager = cacheScopeManager;
            _kimCreator = kimCreator;
            _memoryCache = memoryCache;
            _logger = logger;
        }

        public void LoadKimToMemory(FullPackage.Domain.Shared.Models.Kim kim, int systemIdentity, int examModuleId)
        {
            try
            {
                CryptoKim cryptoKim = _cryptoKimCreator.ReadCryptoKim(kim.Data);
                // The payload is decrypted here so that ReadKim works on plain bytes;
                // systemIdentity is passed as the salt input.
                byte[] kimDecrypted = _cryptoService.DecryptWithSalt(cryptoKim.EncryptedKim, true, systemIdentity);

                string key = GetCashKey(examModuleId);

                // The scope manager builds the options for this key, and clearing also goes
                // through that manager rather than removing the entry from IMemoryCache directly.
                MemoryCacheEntryOptions cacheEntryOptions = _cacheScopeManager.CreateOptions(key);

                // Set replaces any existing entry under the same key, so loading a second package
                // for one module overwrites the first.
                _memoryCache.Set(key, kimDecrypted, cacheEntryOptions);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Ошибка расшифровки интернет-пакета.");
                // Set is the last step, so nothing is cached when parsing or decryption fails; the
                // bare throw keeps the original stack trace.
                throw;
            }
        }

        public void ClearKimFromMemory(int examModuleId)
        {
            _cacheScopeManager.Invalidate(GetCashKey(examModuleId));
        }

        public Domain.Shared.Models.OggFile ReadKim(int examModuleId)
        {
            string key = GetCashKey(examModuleId);

            // Reading before LoadKimToMemory, or after the entry is cleared or expired, throws
            // instead of returning null.
            if (!_memoryCache.TryGetValue(key, out byte[]? kimData))
                throw new InvalidOperationException("КИМ не загружен.");

            var kim = _kimCreator.ReadKim(kimData);
            // Only the first voice entry is returned, and First throws if the package has none.
            IVoiceKimWav voiceKimWav = kim.VoiceKimWav.First();

            return new Domain.Shared.Models.OggFile
            {
                Name = voiceKimWav.Name,
                File = voiceKimWav.Data
            };
        }

        private string GetCashKey(int examModuleId)
        {
            // Module 42 gives "examModuleId:42"; load, read and clear must share this format to
            // reach the same entry.
            return $"examModuleId:{examModuleId}";
        }
    }
}
