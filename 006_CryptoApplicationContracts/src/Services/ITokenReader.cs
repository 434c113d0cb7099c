using Crypto.Application.Contracts.Models;
using Kim.Crypto.Interfaces;

namespace Crypto.Application.Contracts.Services;

/// <summary>
/// Сервис для чтения закрытого контейнера-токена
/// </summary>
public interface ITokenReader
{
    /// <summary>
    /// Чтение файла с закрытым ключом
    /// </summary>
    /// <param name="fileName">Путь к файлу</param>
    TokenFile Read(string fileName);
    
    /// <summary>
    /// Получить провайдер токена
    /// </summary>
    ICspProvider ToCsp(byte[] data);
}
