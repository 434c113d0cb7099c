/*
 * Wraps the library crypto service and token checker behind the application's ICryptoService,
 * adding logging, AutoMapper conversion and an in-memory cache. Init replaces the injected
 * dependencies with freshly resolved ones, but only when the configured encryption type is
 * КриптоПро, and it turns a missing native library into a readable error. GetTokens lists
 * containers, and the CheckToken overloads verify a password and can optionally load the
 * container. The certificate, session-key, decrypt and encrypt methods act on whichever container
 * the library service currently has loaded. The memory cache links these steps: checks store
 * providers under their container name, and imported session keys are stored under their system
 * identity.
 */
using Crypto.Application.Contracts.Models;
using Crypto.Application.Contracts.Services;
using Crypto.Application.EqualityComparers;
using Kim.Crypto.Infrastructure;
using Kim.Crypto.Infrastructure.Extensions;
using Kim.Crypto.Interfaces;
using Kim.Crypto.Interfaces.Entities;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Services;
using System.Security.Cryptography.X509Certificates;
using AutoMapper;
using Kim.Extension;
using ICryptoService = Crypto.Application.Contracts.Services.ICryptoService;

namespace Crypto.Application.Services;

internal class CryptoService : ICryptoService
{
    private readonly IMemoryCache _memoryCache;
    private readonly IConfigurationService _configurationService;
    private readonly IServiceProvider _serviceProvider;
    private Kim.Crypto.Interfaces.ICryptoService _cryptoService;
    private ICheckTokenService _checkTokenService;
    private readonly ILogger<CryptoService> _logger;
    private readonly IMapper _mapper;
    /// <summary>
    /// Static, so the Info subscription below happens once per process rather than once per
    /// instance or per Init call.
    /// </summary>
    private static bool tokeninfoinit = false;

    public CryptoService(IConfigurationService configurationService, IServiceProvider serviceProvider,
        Kim.Crypto.Interfaces.ICryptoService cryptoService, ICheckTokenService checkTokenService, IMemoryCache memoryCache, ILogger<CryptoService> logger, IMapper mapper)
    {
        _configurationService = configurationService;
        _serviceProvider = serviceProvider;
        _cryptoService = cryptoService;
        _checkTokenService = checkTokenService;
        _memoryCache = memoryCache;
        _logger = logger;
        _mapper = mapper;
    }

    public void Init()
    {
        // For any other encryption type Init returns at once, and the constructor-injected
        // services stay in use.
        if (_configurationService.EncryptionType != Shared.Application.Contracts.Enums.EncryptionType.КриптоПро)
        {
            return;
        }

        try
        {
            _cryptoService = _serviceProvider.GetRequiredService<Kim.Crypto.Interfaces.ICryptoService>();
            _checkTokenService = _serviceProvider.GetRequiredService<ICheckTokenService>();
            // The result is discarded. A DllNotFoundException raised here, or by the two
            // resolutions above, becomes the installation message in the catch.
            _cryptoService.GetContainerNames();
            // если не иниц, то подписываемся. Если уже подписались - дозаписывать делегат - кол-во событие увеличивается с каждым init и приводит к дублям.
            if (!tokeninfoinit)
            {
                tokeninfoinit = true;
                _checkTokenService.Info += m => _logger.LogInformation(m);
            }
        }
        catch (DllNotFoundException dlle)
        {
            _logger.LogError(dlle.ToString());
            throw new InvalidOperationException("На компьютере отсутствует КриптоПро.\rВыполните установку и запустите приложение повторно.");
        }
    }

    public bool LoadContainer(ICspProvider container)
    {
        return _cryptoService.LoadContainer(container);
    }

    public List<Token> GetTokens()
    {
        try
        {
            var containers = _cryptoService.GetContainerNames();
            // Reads the certificate of every container to build one log line each. Distinct
            // removes identical lines. Any failure here is logged and rethrown as a generic CSP
            // error by the catch.
            var containersinfo = containers.Select(c =>
            {
                var crt = _cryptoService.GetCertificate(c);
                return $"Контейнер {crt.CN()}, сертификат {crt.Subject}. Срок действия сертификата {crt.NotAfter:dd.MM.yyyy HH:mm:ss}";
            }).Distinct().ToList();
            _logger.LogInformation("Найденные сертификаты:\n" + string.Join("\n", containersinfo));
            // Distinct keeps the first token for each container name regardless of case, so "Key1"
            // and "KEY1" give one token.
            return _mapper.Map<List<Token>>(containers).Distinct(new TokenEqualityComparer()).ToList();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при работе с КриптоПро CSP");
            throw new InvalidOperationException("Ошибка при работе с КриптоПро CSP");
        }
    }

    public CheckTokenResult CheckToken(ICspProvider container, string password, bool loadContainer)
    {
        // Caches the provider under its container name so that GetCertificateInfo(string) can find
        // it without enumerating containers again.
        _memoryCache.Set(container.Container, container);

        var state = _checkTokenService.Check(container, password, null);
        var result = ParseCheckResult(container.Container, state);
        if (result.Success && loadContainer)
        {
            _cryptoService.LoadContainer(container, password);
        }

        return result;
    }

    public CheckTokenResult CheckToken(TokenInput input, bool loadContainer)
    {
        // Matches the container name exactly and case-sensitively, unlike TokenEqualityComparer.
        var container = _cryptoService.GetContainerNames().FirstOrDefault(c => c.Container == input.Container);
        if (container == null)
        {
            throw new InvalidOperationException("Не удалось прочитать токен.");
        }

        var crt = _cryptoService.GetCertificate(container);
        _logger.LogInformation($"Выбранный сертификат:\nКонтейнер {crt.CN()}, сертификат {crt.Subject}. Срок действия сертификата {crt.NotAfter:dd.MM.yyyy HH:mm:ss}");

        _memoryCache.Set(container.Container, container);

        var msg = string.Empty;
        CheckCspMessageLevel? currentlevel = null;

        // Keeps only the message with the lowest level seen. The null check comes first because
        // comparing a null level with > is false. On equal levels the earlier message wins, since
        // the comparison is strict.
        void GetCheckLog(CheckCspMessageLevel lvl, string m)
        {
            if (currentlevel == null || currentlevel > lvl)
            {
                currentlevel = lvl;
                msg = m;
            }
        }

        var state =
            _checkTokenService.Check(container, input.Pwd, GetCheckLog);

        var result = ParseCheckResult(container?.Container, state);
        if (result.Success && loadContainer)
        {
            _cryptoService.LoadContainer(container, input.Pwd);
        }

        // Replaces the reason set by ParseCheckResult with the callback message, which stays empty
        // if the checker reported nothing.
        result.Reason = msg;
        // True only when the lowest level reported was error.
        result.HasWarning = currentlevel == CheckCspMessageLevel.error;
        return result;
    }

    public TokenCertificate GetCertificateInfo(string container)
    {
        // Looks in the cache first, where CheckToken stores providers. Otherwise it falls back to
        // an exact-name search of the live containers.
        if (!_memoryCache.TryGetValue(container, out ICspProvider c))
        {
            c = _cryptoService.GetContainerNames().FirstOrDefault(c => c.Container == container);
            if (c == null)
            {
                throw new InvalidOperationException("Не удалось прочитать токен.");
            }
        }

        // Loads the container without a password and leaves it loaded for later calls.
        // ContainerName echoes the requested name.
        _cryptoService.LoadContainer(c);
        var result = _mapper.Map<TokenCertificate>(_cryptoService.GetCertificate());
        result.ContainerName = container;
        return result;
    }

    public TokenCertificate GetCertificateInfo()
    {
        // Throws instead of reading a certificate when no container has been loaded by CheckToken,
        // LoadContainer or GetCertificateInfo(string).
        if (!_cryptoService.IsContainerLoaded)
        {
            throw new InvalidOperationException("Container not loaded into crypto service.");
        }

        var container = _cryptoService.GetContainer;
        var result = _mapper.Map<TokenCertificate>(_cryptoService.GetCertificate());
        result.ContainerName = container.Container;
        return result;
    }

    public X509Certificate2 GetCertificate()
    {
        return _cryptoService.GetCertificate();
    }

    public bool IsContainerLoaded()
    {
        return _cryptoService.IsContainerLoaded;
    }

    public ICspProvider GetContainer()
    {
        return _cryptoService.GetContainer;
    }

    /// <summary>
    /// Converts the key exchange using the loaded container's certificate and caches it under
    /// "SystemIdentity" plus its id (for example, id 7 gives "SystemIdentity7"). It returns that
    /// id, which DecryptWithSalt expects as systemIdentity.
    /// </summary>
    public int ImportSessionKey(Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities.KeyExchange key)
    {
        var cert = _cryptoService.GetCertificate();
        var exportedKey = key.ToCspKey(cert);
        _memoryCache.Set("SystemIdentity" + exportedKey.SystemIdentity, exportedKey);
        _cryptoService.ImportSessionKey(exportedKey);
        return exportedKey.SystemIdentity;
    }

    public byte[] DecryptWithSalt(byte[] data, int systemIdentity)
    {
        // Always passes true for the library's checkResult flag.
        return _cryptoService.DecryptWithSalt(data, true, systemIdentity);
    }

    public byte[] EncryptMessage(byte[] data, List<X509Certificate2> certs)
    {
        // Runs with no progress callback.
        return _cryptoService.EncryptMessage(data, certs, null);
    }

    /// <summary>
    /// Maps Ok to success with an empty reason and IncorrectPassword to a wrong-password failure.
    /// Every other state becomes a generic failure.
    /// </summary>
    private CheckTokenResult ParseCheckResult(string container, CheckTokenState state)
    {
        var checkResult = state switch
        {
            CheckTokenState.Ok => new CheckTokenResult { Container = container, Success = true, Reason = string.Empty },
            CheckTokenState.IncorrectPassword => new CheckTokenResult { Container = container, Success = false, Reason = "Неверный пароль" },
            _ => new CheckTokenResult { Container = container, Success = false, Reason = "Проверка завершилась с ошибкой" }
        };
        // Logs the state name when the reason is empty, which happens only for Ok, and the reason
        // text otherwise.
        _logger.LogInformation($"Результат проверки токена {(checkResult.Reason == string.Empty ? (object)state : checkResult.Reason)}.");
        return checkResult;
    }
}
