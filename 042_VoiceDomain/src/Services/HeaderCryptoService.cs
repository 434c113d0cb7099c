/*
 * AES-encrypts a header after serializing it to text, and decrypts a header file back into the
 * object. One key and IV, both read from Base64 configuration values when the service is built,
 * serve every call, and both directions must use the same ANSIX923 padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Voice.Domain.Shared.Services;

namespace Voice.Domain.Services;

/// <summary>
/// Сервис для Шифровки/Расшифровки хэдеров
/// </summary>
internal class HeaderCryptoService<T> : IHeaderCryptoService<T> where T : class
{
    private readonly byte[] _cryptoIv;
    private readonly byte[] _cryptoKey;
    private readonly IHeaderSerializer<T> _serializer;

    public HeaderCryptoService(IHeaderSerializer<T> serializer, IConfiguration config)
    {
        _serializer = serializer;
        // Convert.FromBase64String throws if either setting is missing or not valid Base64, so a
        // bad configuration fails when the service is resolved.
        _cryptoIv = Convert.FromBase64String(config["HEADER_CRYPTO_IV_BASE64"]);
        _cryptoKey = Convert.FromBase64String(config["HEADER_CRYPTO_KEY_BASE64"]);
    }

    public async Task EncryptAsync(T header, Stream stream)
    {
        var data = _serializer.Serialize(header);

        using var aes = Aes.Create();
        aes.Padding = PaddingMode.ANSIX923;
        // Disposing the CryptoStream also disposes the caller's stream; disposal is also what
        // writes the final padded block, since FlushAsync on the writer does not.
        await using var cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(_cryptoKey, _cryptoIv), CryptoStreamMode.Write);
        await using var writer = new StreamWriter(cryptoStream);
        await writer.WriteAsync(data);
        await writer.FlushAsync();
    }

    public async Task<T> DecryptAsync(string fileName)
    {
        // This check is outside the try, so a missing file keeps its FileNotFoundException.
        if (!File.Exists(fileName))
            throw new FileNotFoundException($"Файл {fileName} не найден.");
        try
        {
            using var aes = Aes.Create();
            aes.Key = _cryptoKey;
            aes.IV = _cryptoIv;
            aes.Padding = PaddingMode.ANSIX923;

            await using var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);

            // Inside the try, this message is replaced by the catch below.
            if (fs.Length == 0)
                throw new InvalidOperationException($"Файл {fileName} пуст.");

            using var decryptor = aes.CreateDecryptor();
            await using var cs = new CryptoStream(fs, decryptor, CryptoStreamMode.Read);
            using var reader = new StreamReader(cs);
            var decryptedString = await reader.ReadToEndAsync();
            
            // Whitespace-only plaintext yields null instead of an object.
            return string.IsNullOrWhiteSpace(decryptedString)
                ? null : _serializer.Deserialize(decryptedString);
        }
        catch
        {
            // Every failure inside the try becomes this one exception and the original is dropped:
            // an empty file, a wrong key, bad padding or unreadable XML.
            throw new InvalidOperationException("Экзамен полностью нечитабелен.");
        }
    }
}
