/*
 * Saves a byte array or copies a source file to a target path. It creates the directory, picks a
 * free numbered name unless overwriting, checks drive free space and can compare MD5 hashes, then
 * may open Explorer with the file selected. Failures surface as SaveFileException with a coded
 * message: (01) hash mismatch, (02) copy or hash-read failure, (03) and (06) directory creation,
 * (04) and (05) the space check. SaveFileResult returns the path actually written and, when
 * requested, the hash.
 */
using System;
using System.Diagnostics;
using System.IO;
using Kim.Extension;

namespace Files.Core
{
    public class FileManager
    {
        /// <summary>
        /// Md5Hash stays null unless checkHash was true, and DestinationFileName differs from the
        /// requested path when a numbered name was chosen.
        /// </summary>
        public class SaveFileResult
        {
            public string DestinationFileName { get; set; }
            public string Md5Hash { get; set; }
        }

        /// <summary>
        ///     Сохранить файл
        /// </summary>
        /// <param name="fullPath">Полный путь к файлу, при необходимости создается вся структура директорий</param>
        /// <param name="file">Файл</param>
        /// <param name="checkHash">True, если необходимо сравнить hash записанного файла</param>
        /// <param name="showFile">True, если необходимо выделить файл в проводнике</param>
        /// <param name="overWrite">True, если необходимо затереть файл </param>
        /// <returns>Результат сохранения</returns>
        public static SaveFileResult SaveFile(string fullPath, byte[] file, bool checkHash = false, bool showFile = false,
            bool overWrite = false)
        {
            var saveFileResult = new SaveFileResult();
            // Directory creation errors are raised here, before any naming or space check, as
            // codes (03) or (06).
            CreateDirectory(fullPath);
            if (!overWrite)
            {
                fullPath = fullPath.CreateUniqueFileName();
            }
            saveFileResult.DestinationFileName = fullPath;

            // Space is checked against the final path before anything is written; FileStream
            // failures below are not wrapped and propagate as they are.
            GetAvalibleSpace(fullPath, file.Length);

            using (var fs = new FileStream(fullPath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
            {
                // OpenOrCreate keeps existing content, so the length is reset to zero to leave no
                // tail from an overwritten, longer file.
                fs.SetLength(0);
                fs.Write(file, 0, file.Length);
                if (checkHash)
                {
                    // The expected hash comes from the input bytes and is compared with one
                    // computed from the open stream; a mismatch throws code (01).
                    saveFileResult.Md5Hash = file.GetMd5Hash();
                    var md5HashFileOnDisk = fs.GetMd5Hash();
                    if(md5HashFileOnDisk != saveFileResult.Md5Hash)
                    {
                        throw new SaveFileException(
                            "При сохранении файла произошла ошибка (01), возможно диск поврежден. Повторите сохранение или выберите другой путь для сохранения.");
                    }
                }
            }
            if (showFile)
            {
                ShowFile(fullPath);
            }
            return saveFileResult;
        }

        /// <summary>
        ///     Сохранить файл
        /// </summary>
        /// <param name="fullPath">Полный путь к файлу, при необходимости создается вся структура директорий</param>
        /// <param name="sourceFile">Файл</param>
        /// <param name="checkHash">True, если необходимо сравнить hash записанного файла</param> 
        /// <param name="showFile">True, если необходимо выделить файл в проводнике</param>
        /// <param name="overWrite">True, если необходимо затереть файл </param>
        /// <returns>Результат сохранения</returns>
        public static SaveFileResult SaveFile(string fullPath, string sourceFile, bool checkHash = false, bool showFile = false, bool overWrite = false)
        {
            var saveFileResult = new SaveFileResult();
            CreateDirectory(fullPath);
            if (!overWrite)
            {
                fullPath = fullPath.CreateUniqueFileName();
            }
            saveFileResult.DestinationFileName = fullPath;
            try
            {
                using (var fsSave = new FileStream(sourceFile, FileMode.Open, FileAccess.Read))
                using (var fsCreate = new FileStream(fullPath, FileMode.Create, FileAccess.ReadWrite))
                {
                    // Unlike the byte-array overload, the space check runs after both streams are
                    // open, so the empty destination file already exists at that point.
                    GetAvalibleSpace(fullPath, fsSave.Length);
                    fsSave.CopyTo(fsCreate);
                    if (checkHash)
                    {
                        saveFileResult.Md5Hash = fsCreate.GetMd5Hash();
                        if (fsSave.GetMd5Hash() != saveFileResult.Md5Hash)
                        {
                            throw new SaveFileException("При сохранении файла произошла ошибка (01), возможно диск поврежден. Повторите сохранение или выберите другой путь для сохранения.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the (01) hash and (05) space exceptions,
                // is rewrapped as code (02) with the original kept as the inner exception.
                throw new SaveFileException(
                    "При сохранении файла произошла ошибка (02), возможно недостаточно прав доступа.", ex);
            }
            if (showFile)
            {
                ShowFile(fullPath);
            }
            return saveFileResult;
        }

        /// <summary>
        ///     Проверить hash файла
        /// </summary>
        /// <param name="hash">Md5 hash на момент отправки файла</param>
        /// <param name="fullPath">Полный путь к файлу на диске</param>
        public static void CheckHash(string hash, string fullPath)
        {
            // The whole file is read into memory for the hash. A mismatch keeps its own code (01)
            // because SaveFileException is rethrown unchanged, while read failures become (02).
            try
            {
                if (hash != File.ReadAllBytes(fullPath).GetMd5Hash())
                {
                    throw new SaveFileException(
                        "При сохранении файла произошла ошибка (01), возможно диск поврежден. Повторите сохранение или выберите другой путь для сохранения.");
                }
            }
            catch (SaveFileException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SaveFileException(
                    "При сохранении файла произошла ошибка (02), возможно недостаточно прав доступа.", ex);
            }
        }

        public static void CheckHashNew(string hash, string fullPath)
        {
            // Hashes the file through a stream rather than loading it whole. Unlike CheckHash, the
            // catch-all also wraps the mismatch, so callers see code (02) with (01) as the inner
            // exception.
            try
            {
                string curentHash = "";
                using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
                {
                    curentHash = fileStream.GetMd5Hash();
                }
                if (hash != curentHash)
                {
                    throw new SaveFileException("При сохранении файла произошла ошибка (01), возможно диск поврежден. Повторите сохранение или выберите другой путь для сохранения.");
                }
            }
            catch (Exception ex)
            {
                throw new SaveFileException(
                    "При сохранении файла произошла ошибка (02), возможно недостаточно прав доступа.", ex);
            }
        }

        /// <summary>
        ///     Показать файл с выделением в проводнике
        /// </summary>
        /// <param name="file">Путь к файлу на диске</param>
        private static void ShowFile(string file)
        {
            try
            {
                // Passing "/select, path" to explorer.exe opens a window with the file
                // highlighted; any failure to start it becomes a SaveFileException naming the
                // file.
                var startInfo = new ProcessStartInfo("explorer.exe", @"/select, " + file)
                {
                    WindowStyle = ProcessWindowStyle.Maximized
                };
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                throw new SaveFileException($"Не удалось открыть файл {file}", ex);
            }
        }

        private static void CreateDirectory(string fullPath)
        {
            // A bare file name has an empty directory part, which Directory.CreateDirectory
            // rejects with an ArgumentException, reported as code (03).
            var directory = Path.GetDirectoryName(fullPath);
            try
            {
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }
            catch (IOException ex)
            {
                throw new SaveFileException(
                    "При сохранении файла произошла ошибка (06), возможно недостаточно места.", ex);
            }
            catch (Exception ex)
            {
                throw new SaveFileException(
                    "При сохранении файла произошла ошибка (03), возможно недостаточно прав доступа.", ex);
            }
        }

        private static void GetAvalibleSpace(string fullPath, long fileSize)
        {
            // An ArgumentException skips the check silently, the (05) exception passes through
            // unchanged, and any other error becomes (04).
            try
            {
                // Among drives whose root name is a prefix of the full path, MaxBy on name length
                // picks the most specific one. With "/" and "/home" against "/home/u/a.bin",
                // "/home" is used, and its AvailableFreeSpace must be at least fileSize.
                if (DriveInfo.GetDrives().Where(d => Path.GetFullPath(fullPath).StartsWith(d.Name)).MaxBy(d => d.Name.Length).AvailableFreeSpace < fileSize)
                {
                    throw new SaveFileException(
                        "При сохранении файла произошла ошибка (05), возможно недостаточно места.");
                }
            }
            catch (ArgumentException)
            {
            }
            catch (SaveFileException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new SaveFileException(
                    "При сохранении файла произошла ошибка (04), возможно недостаточно прав доступа.", ex);
            }
        }
    }

    /// <summary>
    /// Carries the coded save-error messages; the three constructors forward to Exception's.
    /// </summary>
    public class SaveFileException : Exception
    {
        public SaveFileException()
        {
        }

        public SaveFileException(string message) : base(message)
        {
        }

        public SaveFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
