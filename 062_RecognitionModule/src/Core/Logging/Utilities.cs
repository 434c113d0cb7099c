/*
 * Packs every file under a log directory, subfolders included, into an in-memory zip with paths
 * relative to that directory.
 */
using System.IO.Compression;

namespace RecognitionModule.Core.Logging
{
    internal static class Utilities
    {
        /// <summary>Все файлы журнала в zip-архиве; пустой массив, если файлов нет</summary>
        internal static byte[] GetLogs(string logDirectory)
        {
            var files = Directory.GetFiles(logDirectory, "*", SearchOption.AllDirectories);
            if (files.Length == 0)
                return Array.Empty<byte>();
            using var stream = new MemoryStream();
            // leaveOpen is true so the stream survives the archive's disposal, which writes the
            // zip's central directory before ToArray copies the bytes.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                foreach (var file in files)
                    zip.CreateEntryFromFile(file, Path.GetRelativePath(logDirectory, file));
            return stream.ToArray();
        }
    }
}
