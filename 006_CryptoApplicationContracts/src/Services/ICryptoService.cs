using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Crypto.Application.Contracts.Models;
using Kim.Crypto.Infrastructure.KeyExchangeItems.KeyExchangeEntities;
using Kim.Crypto.Interfaces;

namespace Crypto.Application.Contracts.Services;

public interface ICryptoService
{
    /// <summary>
    /// Получить список токенов
    /// </summary>
    List<Token> GetTokens();

    /// <summary>
    /// Выбрать контейнер и загрузить его в память программы
    /// </summary>
    /// <param name="container">
    /// Контейнер или серийный номер
    /// </param>
    /// <exception cref="InvalidOperationException">
    /// Если удалось обнаружить несколько устройств и контейнер
    /// не был выбран
    /// </exception>
    bool LoadContainer(ICspProvider container);

    /// <summary>
    /// Проверить, можно ли войти в выбранный контейнер по паролю
    /// </summary>
    /// <param name="container">Контейнер</param>
    /// <param name="password">Пароль</param>
    /// <param name="loadContainer">
    /// Сделать ли из данного контейнер основным, если пароль подойдет
    /// К основному контейнеру можно будет обращаться через методы 
    /// доступа к информации о контейнере (например тот же GetCertificate())
    /// </param>
    CheckTokenResult CheckToken(ICspProvider container, string password, bool loadContainer);

    /// <summary>
    /// Выбрать контейнер и загрузить его в память программы
    /// </summary>
    /// <param name="input">
    /// Входные данные, необходимые для получения контейнера
    /// </param>
    /// <exception cref="InvalidOperationException">
    /// Если удалось обнаружить несколько устройств и контейнер
    /// не был выбран
    /// </exception>
    CheckTokenResult CheckToken(TokenInput input, bool loadContainer);

    /// <summary>
    /// Информация о сертификате
    /// </summary>
    TokenCertificate GetCertificateInfo(string container);

    /// <summary>
    /// Информация о сертификате, который загружен в основной
    /// контейнер данного сервиса
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Если в данном экземпляре не загружен токен + нет информации
    /// о сертификате
    /// </exception>
    TokenCertificate GetCertificateInfo();

    /// <summary>
    /// Получить сертификат по данным токена
    /// </summary>
    X509Certificate2 GetCertificate();

    /// <summary>
    /// Загружен ли контейнер или нет
    /// </summary>
    bool IsContainerLoaded();

    /// <summary>
    /// Получить провайдер токена
    /// </summary>
    ICspProvider GetContainer();

    /// <summary>
    /// Импортировать сеансовый ключ
    /// </summary>
    int ImportSessionKey(KeyExchange key);

    /// <summary>
    /// Дешифрование входящих сообщений
    /// </summary>
    /// <param name="data">данные для расшифровки</param>
    /// <param name="systemIdentity">системный идентификатор отправителя</param>
    byte[] DecryptWithSalt(byte[] data, int systemIdentity);

    /// <summary>
    /// Шифрование сообщения
    /// </summary>
    /// <param name="data">сообщение</param>
    /// <param name="certs">
    /// Сертификаты получателей
    /// </param>
    byte[] EncryptMessage(byte[] data, List<X509Certificate2> certs);

    void Init();
}
