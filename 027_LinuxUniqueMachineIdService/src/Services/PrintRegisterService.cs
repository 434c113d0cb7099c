using Microsoft.Extensions.Options;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using File = System.IO.File;

namespace LinuxUniqueMachineIdService.Services
{
    /// <summary>
    /// Keeps the printed numbers in hidden files, one number a line, so that this computer never prints
    /// a number twice. The file names come with each call (the programs' ApplicationOptions); the folder
    /// set in this service's ApplicationOptions:HiddenFolder, if any, replaces the one sent.
    /// </summary>
    public class PrintRegisterService : IPrintRegisterService
    {
        private static readonly SemaphoreSlim Lock = new(1, 1);
        private readonly ApplicationOptions _options;

        public PrintRegisterService(IOptions<ApplicationOptions> options)
        {
            _options = options.Value;
        }

        public Task<bool> SetDbo2Number(PrintRegisterArgument argument) =>
            AddAsync(FileOf(argument, argument.Options.Dbo2RegistryFileName), argument.Numbers);

        public Task<string> ReadDbo2Number(PrintRegisterArgument argument) =>
            ReadAsync(FileOf(argument, argument.Options.Dbo2RegistryFileName));

        public async Task<IEnumerable<string>> ReadDbo2NumberList(PrintRegisterArgument argument) =>
            Lines(await ReadDbo2Number(argument));

        public Task<bool> SetKimNumber(PrintRegisterArgument argument) =>
            AddAsync(FileOf(argument, argument.Options.KimNumbersRegistryFileName), argument.Numbers);

        public Task<string> ReadKimNumber(PrintRegisterArgument argument) =>
            ReadAsync(FileOf(argument, argument.Options.KimNumbersRegistryFileName));

        public async Task<IEnumerable<string>> ReadKimNumberList(PrintRegisterArgument argument) =>
            Lines(await ReadKimNumber(argument));

        private string FileOf(PrintRegisterArgument argument, string name) =>
            Path.Combine(_options.HiddenFolder ?? argument.Options.HiddenFolder, name);

        /// <summary>
        /// Numbers already in the file are not written again.
        /// </summary>
        private static async Task<bool> AddAsync(string file, IEnumerable<string> numbers)
        {
            await Lock.WaitAsync();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file)!);
                var known = File.Exists(file) ? await File.ReadAllLinesAsync(file) : [];
                await File.AppendAllLinesAsync(file, numbers.Except(known));
                return true;
            }
            finally
            {
                Lock.Release();
            }
        }

        private static async Task<string> ReadAsync(string file) =>
            File.Exists(file) ? await File.ReadAllTextAsync(file) : string.Empty;

        private static string[] Lines(string text) => text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }
}
