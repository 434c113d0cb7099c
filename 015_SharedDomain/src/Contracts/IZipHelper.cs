namespace Shared.Domain.Contracts;

/// <summary>
/// Every method takes a password that defaults to null. In the dictionary overload the keys are the
/// entry names, so each name appears only once. Dirs and files are both optional, so a call may
/// pass neither. ExtractFile returns one entry's bytes in memory.
/// </summary>
public interface IZipHelper
{
    #region Compress

    /// <summary>
    /// Сжимает папку с вложенными папками и файлами внутри
    /// </summary>
    /// <param name="path"> Исходный путь активной директории</param>
    /// <param name="target"> Исходный путь до того, что будем архивировать</param>
    /// <param name="password"> Пароль</param>
    void CompressDirectory(string path, string target, string? password = null);

    /// <summary>
    /// Сжимает массив файлов и папки, при это сохраняя структуру папок
    /// </summary>
    /// <param name="target">Директория куда будет положен архив с результатом</param>
    /// <param name="dirs">Исходные папки</param>
    /// <param name="files">Исходные файлы</param>
    /// <param name="password">Пароль</param>
    void Compress(string target, IEnumerable<string>? dirs = null, IEnumerable<string>? files = null, string? password = null);

    /// <summary>
    /// Сжимает массив файлов, передаваемых через ассоциативный массив формата [Имя файла - Содержимое файл в байтах]
    /// </summary>
    /// <param name="collection">Ассоцитивный массив из пар (имя файла - контент байтового массива)</param>
    /// <param name="target">Директория куда будет положен архив с результатом</param>
    /// <param name="password">Пароль</param>
    void Compress(Dictionary<string, byte[]> collection, string target, string? password = null);
    #endregion

    #region Extract
    /// <summary>
    /// Извлекает один файл из архива
    /// </summary>
    /// <param name="source">Путь архива</param>
    /// <param name="fileNames">Имя файла</param>
    /// <param name="password">Пароль к архиву</param>
    byte[] ExtractFile(string source, string fileNames, string? password = null);
    #endregion
}
