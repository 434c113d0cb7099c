/*
 * String and stream helpers: listing files recursively while skipping unreadable directories,
 * reading a stream into a byte array, and turning a taken path into a free numbered one.
 * GetAvaliblePath makes sure the directory exists through the directory checker, then calls
 * CreateUniqueFileName. That method relies on GetAvalibleFileName scanning sibling files for the
 * highest number in parentheses.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Files.Core.Dir;

namespace Files.Core
{
    public static class FileExtension
    {
        public static string GetAvaliblePath(this string fileName)
        {
            CheckDirectory.CheckExistDirectory(Path.GetDirectoryName(fileName));
            return CreateUniqueFileName(fileName);
        }

        public static List<string> GetFiles(this string path, string pattern, SearchOption option = SearchOption.TopDirectoryOnly)
        {
            var files        = new List<string>();
            var directories  = new string[0];
            // Each level lists only its own top-level matches and recurses into subdirectories by
            // hand, so a directory that throws adds nothing instead of failing the whole search. A
            // failure while listing path itself keeps any top-level files already added and skips
            // recursion.
            try
            {
                files.AddRange(Directory.GetFiles(path, pattern, SearchOption.TopDirectoryOnly));
                if (option == SearchOption.AllDirectories)
                {
                    directories = Directory.GetDirectories(path);
                }
            }
            catch (System.Exception) { }
            foreach (var directory in directories)
            {
                try
                {
                    files.AddRange(directory.GetFiles(pattern, option));
                }
                catch (System.Exception) { }
            }
            return files.Distinct().ToList();
        }

        public static byte[] ReadFully(this Stream input, bool readFromStart = false)
        {
            // Reads in 16 KB chunks until Read returns 0, so no Length is needed, and only
            // readFromStart requires a seekable stream.
            if(readFromStart)input.Position = 0;
            var buffer = new byte[16*1024];
            using (var ms = new MemoryStream())
            {
                int read;
                while((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        public static byte[] ReadFullyExt(this Stream input, bool readFromStart = false)
        {
            if (readFromStart) input.Position = 0;
            // Sizes the buffer from Length minus Position, so the stream must be seekable. The
            // loop repeats because Read may return fewer bytes than asked, and if the stream ends
            // early the tail of the buffer stays zero.
            var buffer = new byte[input.Length - input.Position];
            var offset = 0;
            int read;
            while (offset < buffer.Length && (read = input.Read(buffer, offset, buffer.Length - offset)) > 0)
            {
                offset += read;
            }
            return buffer;
        }

        /// <summary>
        /// Создать уникальное имя файла с автоматической нумерацией (добавляется номер)
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Возвращает уникальное имя файла</returns>
        public static string CreateUniqueFileName(this string fileName)
        {
            if (!File.Exists(fileName))
            {
                return fileName;
            }
            // If report.txt and report(2).txt exist, the highest number found is 2 and the result
            // is report(3).txt. With no numbered siblings it becomes report(1).txt.
            var num = GetAvalibleFileName(fileName);
            var directoryName = new FileInfo(fileName).Directory.FullName;
            return Path.Combine(directoryName, $"{Path.GetFileNameWithoutExtension(fileName)}({num}){Path.GetExtension(fileName)}");
        }

        private static int GetAvalibleFileName(string file)
        {
            var regex = new Regex(@"\w*\((\d*)\)");
            var num = 0;
            // Siblings are found with the pattern name*ext. A name without a parenthesised number
            // fails the regex and is skipped, and empty parentheses match but fail int.TryParse.
            var files = new FileInfo(file).Directory.GetFiles(Path.GetFileNameWithoutExtension(file) + "*" + Path.GetExtension(file));
            foreach (var item in files)
            {
                var match = regex.Match(item.Name);
                if (match.Groups.Count <= 0)
                    continue;
                if (!match.Groups.Cast<Group>().Any(x => x.Success))
                    continue;
                int tmpNum;
                if (int.TryParse(match.Groups.Cast<Group>().Last(x => x.Success).Value, out tmpNum))
                {
                    num = num < tmpNum ? tmpNum : num;
                }
            }
            return num + 1;
        }
    }
}
