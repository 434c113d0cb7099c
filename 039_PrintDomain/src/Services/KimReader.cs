/*
 * Decrypts KIM packages for an exam module into an in-memory cache and later builds print data for
 * one KIM number from it. LoadKimsToMemory must run first: it caches each decrypted KIM under a
 * fresh Guid and stores an index, keyed by the module id, that maps each Guid to its KIM numbers.
 * ReadKim finds the Guid through that index, reads the cached entry and builds a KimStructure with
 * its barcode and blank list. IsKimLoaded checks the index key, and ClearKimsFromMemory
 * invalidates the scope named after the same module id.
 */
using Crypto.Application.Contracts.Services;
using Kim.Creator;
using Kim.Creator.ReadWriteCryptoKim;
using Kim.Extension;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Print.Domain.Shared.Models;
using Print.Domain.Shared.Services;
using Scheduler.Core.Async;
using Scheduler.Core.Enums;
using Shared.Application.Contracts.Services;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Kim.Common.Infrastructure.Enums;
using Kim.Entities.Entity;
using FullPackage.Domain.Shared.Models;
using Print.Domain.Enums;


namespace Print.Domain.Services;

internal class KimReader : IKimReader
{
    /// <summary>
    /// Fallback linked barcode for a blank, used when the caller passes none or an empty value.
    /// </summary>
    private const string EmptyLinkedBarcode = "0000000000000";
    private readonly IConfigurationService _configService;
    private readonly ICryptoKimCreator _cryptoKimCreator;
    private readonly ICryptoService _cryptoService;
    private readonly IKimCreator _kimCreator;
    private readonly ISubjectSource _subjectSource;
    private readonly ICacheScopeManager _cacheScopeManager;
    private readonly ILogger<KimReader> _logger;
    private readonly IMemoryCache _memoryCache;

    public KimReader(ICryptoService cryptoService,
        IConfigurationService configService,
        ICryptoKimCreator cryptoKimCreator,
        IKimCreator kimCreator,
        ISubjectSource subjectSource,
        ICacheScopeManager cacheScopeManager,
        IMemoryCache memoryCache,
        ILogger<KimReader> logger)
    {
        _cryptoService = cryptoService;
        _configService = configService;
        _cryptoKimCreator = cryptoKimCreator;
        _kimCreator = kimCreator;
        _subjectSource = subjectSource;
        _cacheScopeManager = cacheScopeManager;
        _memoryCache = memoryCache;
        _logger = logger;
    }

    /// <summary>
    /// True only if this module's index is cached; the per-KIM Guid entries are not checked, and an
    /// empty index still counts as loaded.
    /// </summary>
    public bool IsKimLoaded(int examModuleId)
    {
        return _memoryCache.TryGetValue($"kimNumbersCollection_{examModuleId}", out _);
    }

    public void LoadKimsToMemory(IEnumerable<KimPackage> kimPackages, int systemIdentity, int examModuleId)
    {
        try
        {
            _logger.LogDebug($"systemIdentity: {systemIdentity}, examModuleId: {examModuleId}");

            // Maps each cache Guid to its KIM numbers and is cached only after every KIM succeeds,
            // so a failure part-way writes no new index while entries already set are not removed
            // here.
            var collectionList = new Dictionary<Guid, List<string>>();
            // One options object, created under the scope name that ClearKimsFromMemory later
            // invalidates, is shared by every entry of this load.
            var cacheOptions = _cacheScopeManager.CreateOptions($"examModuleId:{examModuleId}");
            foreach (var kim in kimPackages.SelectMany(p => p.Kims))
            {
                var cryptoKim = _cryptoKimCreator.ReadCryptoKim(kim.Data);
                var decKim = _cryptoService.DecryptWithSalt(cryptoKim.EncryptedKim, systemIdentity);

                // KIM numbers are listed by their Order value, so the index keeps that sequence.
                var kimIds = cryptoKim.KimHeader.KimNumbers.OrderBy(i => i.Order).Select(i => i.KimNumber).ToList();
                // A fresh Guid per KIM keeps keys distinct across calls; reloading the same module
                // replaces the index, but earlier Guid entries are not removed here.
                var cacheKey = Guid.NewGuid();
                collectionList.Add(cacheKey, kimIds);
                var structure = _kimCreator.ReadOge20Kim(decKim);
                _memoryCache.Set(cacheKey, structure, cacheOptions);
            }

            _memoryCache.Set($"kimNumbersCollection_{examModuleId}", collectionList, cacheOptions);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Ошибка расшифровки интернет-пакета.");
            throw;
        }
    }

    public KimStructure ReadKim(string kimNumber, int examModuleId, BlankSetType blankSetType)
    {
        try
        {
            var sw = new Stopwatch();
            sw.Start();
            var kimNumbersCollectionKey = $"kimNumbersCollection_{examModuleId}";
            if (!_memoryCache.TryGetValue(kimNumbersCollectionKey, out Dictionary<Guid, List<string>>? collection))
            {
                throw new InvalidOperationException("КИМ не загружены.");
            }

            // Takes the first Guid whose list contains the number; when none does, FirstOrDefault
            // yields Guid.Empty, which NewGuid keys never equal, so that value means not found.
            var key = collection!.Where(i => i.Value.Any(p => p == kimNumber)).Select(i => i.Key).FirstOrDefault();
            if (key == Guid.Empty)
            {
                throw new InvalidOperationException($"Не найден вариант КИМ для № КИМ {kimNumber}.");
            }

            var kimItem = _memoryCache.Get<KimItem>(key);
            if (kimItem == null)
            {
                throw new InvalidOperationException("КИМ не загружен");
            }

            X509Certificate2? activeToken = _cryptoService.GetCertificate();
            
            // Without an active certificate the identity falls back to 0, which still feeds the
            // XOR values below.
            int identity = activeToken?.GetShortTokenName() ?? 0;
            var blankNumbers = kimItem.MetaData.BlankNumbers.FirstOrDefault(bn => bn.KimNumber == kimNumber);
            if (blankNumbers == null)
            {
                throw new InvalidOperationException($"В КИМ не найдены материалы для № {kimNumber}.");
            }

            var kimItemStructure = new KimStructure
            {
                KimNumber = kimNumber,
                VariantCode = kimItem.MetaData.VariantCode,
                KimPage = kimItem.Kim,
                CheckPage = kimItem.MetaData.CheckPage,
            };
            // Chooses the main barcode: FoiV exams always use the R barcode as Code128; otherwise
            // sets Rb1, Rb2a3 and RbA also use R, and every other set type uses the AB barcode as
            // Code128A.
            if (_configService.ExamType == ExamType.FoiV)
            {
                kimItemStructure.BrBlankType = BlankBarcodeType.Code128;
                kimItemStructure.BrNumber = blankNumbers.BarcodeR;
            }
            else
            {
                switch (blankSetType)
                {
                    case BlankSetType.Rb1:
                    case BlankSetType.Rb2a3:
                    case BlankSetType.RbA:
                        kimItemStructure.BrBlankType = BlankBarcodeType.Code128;
                        kimItemStructure.BrNumber = blankNumbers.BarcodeR;
                        break;
                    default:
                        kimItemStructure.BrBlankType = BlankBarcodeType.Code128A;
                        kimItemStructure.BrNumber = blankNumbers.BarcodeAB;
                        break;
                }
            }

            // Each blank is added only when both its barcode and its template exist; the first
            // three get a linked barcode computed from the identity and their own barcode.
            if (!string.IsNullOrEmpty(blankNumbers.BarcodeR) && kimItem.MetaData.BlankR != null)
            {
                kimItemStructure.Blanks.Add(GetKimBlank(BlankBarcodeType.Code128, blankNumbers.BarcodeR, kimItem.MetaData.BlankR, StreamExtension.GetXorResult(identity, blankNumbers.BarcodeR)));
            }

            if (!string.IsNullOrEmpty(blankNumbers.BarcodeAB) && kimItem.MetaData.Blank1 != null)
            {
                kimItemStructure.Blanks.Add(GetKimBlank(BlankBarcodeType.Code128A, blankNumbers.BarcodeAB, kimItem.MetaData.Blank1, StreamExtension.GetXorResult(identity, blankNumbers.BarcodeAB)));
            }

            if (!string.IsNullOrEmpty(blankNumbers.BarcodeC) && kimItem.MetaData.Blank2 != null)
            {
                var blank = GetKimBlank(BlankBarcodeType.Qr, blankNumbers.BarcodeC, kimItem.MetaData.Blank2, StreamExtension.GetXorResult(identity, blankNumbers.BarcodeC));
                // The C and C2 blanks refer to each other: C shows C2 in the UI, and C2 takes C as
                // its linked barcode, which GetKimBlank replaces with the fallback if C is empty.
                blank.UiLinkedBarcode = blankNumbers.BarcodeC2;
                kimItemStructure.Blanks.Add(blank);
            }

            if (!string.IsNullOrEmpty(blankNumbers.BarcodeC2) && kimItem.MetaData.BlankDop != null)
            {
                kimItemStructure.Blanks.Add(GetKimBlank(BlankBarcodeType.Qr2, blankNumbers.BarcodeC2, kimItem.MetaData.BlankDop, blankNumbers.BarcodeC));
            }

            return kimItemStructure;
        }
        catch (Exception exception)
        {
            _logger.LogError("KIM reading error {0}", exception);
            throw;
        }
    }

    public void ClearKimsFromMemory(int examModuleId)
    {
        // Uses the same scope name as the options created in LoadKimsToMemory for this module.
        _cacheScopeManager.Invalidate($"examModuleId:{examModuleId}");
    }

    private KimBlank GetKimBlank(BlankBarcodeType blankType, string barcode, byte[] template,
        string linkedBarcode = EmptyLinkedBarcode)
    {
        // Covers null or empty values passed explicitly, since the default applies only when the
        // argument is omitted.
        if (string.IsNullOrEmpty(linkedBarcode))
        {
            linkedBarcode = EmptyLinkedBarcode;
        }
        return new KimBlank
        {
            BlankType = blankType,
            Barcode = barcode,
            LinkedBarcode = linkedBarcode,
            Template = template
        };
    }
}
