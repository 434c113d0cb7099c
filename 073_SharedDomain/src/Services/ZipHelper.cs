/*
 * Wraps the Kim.Compress library to build zip archives from a directory, from sets of directories
 * and files, or from in-memory name-to-bytes entries, and to pull one named file back out. Each
 * compression method fills a CompressArgument with the fastest compression level and a file output
 * at target. It sets a password only when one is given and non-empty, then calls
 * CompressFiles.ZipCompress.
 */
using Kim.Compress;
using Kim.Compress.Items;
using Kim.Compress.Outputs;
using Kim.Compress.Sources;

using Shared.Domain.Contracts;

namespace Shared.Domain.Services
{
    internal class ZipHelper : IZipHelper
    {
        public void CompressDirectory(string path, string target, string? password = null)
        {
            var argument = new CompressArgument()
            {
                CompressionLevel = CompressionType.Fastest,
                Output = new FileOutput(target),
                InputSource = new DirectorySourceInput(path),
            };

            if (string.IsNullOrEmpty(password) == false)
            {
                argument.Password = password;
            }

            CompressFiles.ZipCompress(argument);
        }


        /// <summary>
        /// Turns the directory list and the file list into separate input sources, skipping any
        /// that is null or empty. If both are absent it returns without writing an archive.
        /// Otherwise the sources are combined so one archive holds them all.
        /// </summary>
        public void Compress(string target,
                                IEnumerable<string>? dirs = null,
                                    IEnumerable<string>? files = null,
                                        string? password = null)
        {
            var directoriesSource = dirs != null && dirs.Any()
                                            ? new FullDirectorySourceInput(dirs.ToArray())
                                            : null;

            var filesSource = files != null && files.Any()
                                            ? new FilesSourceInput(files.ToArray())
                                            : null;


            var inputSources = new List<IInputSource>();
            if (directoriesSource != null)
            {
                inputSources.Add(directoriesSource);
            }

            if (filesSource != null)
            {
                inputSources.Add(filesSource);
            }

            if (!inputSources.Any())
            {
                return;
            }

            var argument = new CompressArgument()
            {
                CompressionLevel = CompressionType.Fastest,
                Output = new FileOutput(target),
                InputSource = new MultiSourceInput(inputSources.ToArray()),
            };

            if (string.IsNullOrEmpty(password) == false)
            {
                argument.Password = password;
            }

            CompressFiles.ZipCompress(argument);
        }

        /// <summary>
        /// Hands the in-memory dictionary of names and bytes to DictionarySourceInput as the only
        /// input.
        /// </summary>
        public void Compress(Dictionary<string, byte[]> collection, string target, string? password = null)
        {
            var argument = new CompressArgument()
            {
                CompressionLevel = CompressionType.Fastest,
                Output = new FileOutput(target),
                InputSource = new DictionarySourceInput(collection)
            };

            if (string.IsNullOrEmpty(password) == false)
            {
                argument.Password = password;
            }

            CompressFiles.ZipCompress(argument);
        }

        /// <summary>
        /// Requests just fileName from the archive at source and returns the first result's bytes,
        /// or null when nothing comes back. The password is passed through as given, without the
        /// empty check the compression methods apply.
        /// </summary>
        public byte[]? ExtractFile(string source, string fileName, string? password = null)
        {
            var decompressSource = new DecompressArgument()
            {
                Source = new ZipFileSource(source),
                Password = password,
                OnlyFiles = true,
                DecompressFileName = new[] { fileName }
            };

            var result = CompressFiles.ZipDeCompress(decompressSource);

            return result.FirstOrDefault()?.File;
        }
    }
}
