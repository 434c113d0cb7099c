// Replaces part of the outside Kim library: the check of a token and its password.
using Kim.Crypto.Interfaces;
using Kim.Crypto.Interfaces.Exceptions;

namespace Kim.Crypto.Infrastructure;

public enum CheckTokenState
{
    Ok,
    IncorrectPassword,
    CertificateExpired,
    Error
}

public interface ICheckTokenService
{
    event Action<string> Info;
    CheckTokenState Check(ICspProvider container, string password, Action<CheckCspMessageLevel, string> log);
}

/// <summary>Opens the container's key with the password and checks the certificate's dates.</summary>
public class CheckTokenService : ICheckTokenService
{
    public event Action<string> Info;

    public CheckTokenState Check(ICspProvider container, string password, Action<CheckCspMessageLevel, string> log)
    {
        if (container is not SoftContainer soft)
        {
            log?.Invoke(CheckCspMessageLevel.error, "Контейнер не найден.");
            return CheckTokenState.Error;
        }

        try
        {
            soft.PrivateKey(password);
        }
        catch (CryptoServiceException e)
        {
            log?.Invoke(CheckCspMessageLevel.error, e.Message);
            return CheckTokenState.IncorrectPassword;
        }

        var certificate = soft.Certificate;
        Info?.Invoke($"Контейнер {soft.Container}: сертификат {certificate.Subject} действует до {certificate.NotAfter:dd.MM.yyyy}.");
        if (certificate.NotAfter < DateTime.Now || certificate.NotBefore > DateTime.Now)
        {
            log?.Invoke(CheckCspMessageLevel.error, "Срок действия сертификата истёк или не наступил.");
            return CheckTokenState.CertificateExpired;
        }

        log?.Invoke(CheckCspMessageLevel.info, string.Empty);
        return CheckTokenState.Ok;
    }
}
