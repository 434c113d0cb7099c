/*
 * Gathers facts about the local Linux machine, mostly from a remote service whose address comes
 * from the UmiWebApiBaseUrl setting, and derives a machine identity hash from them. System data
 * and the service's hash result are each fetched once and then kept in the memory cache without
 * expiration options, so later calls reuse them. The identity hash combines a configured override,
 * a repository value and, optionally, the service hash. A separate path runs a bash command list
 * and writes a hardware report file.
 */
using System.Diagnostics;
using AutoMapper;
using Kim.Common.Infrastructure.Entities;
using Kim.Extension;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;
using Shared.Domain.Extensions;
using File = System.IO.File;

namespace Shared.Application.Services;

public class ComputerInfoService : IComputerInfoService
{
    private readonly ILogger<ComputerInfoService> _logger;
    private readonly IComputerUniqueHashRepository _computerUniqueHashRepository;
    private readonly IConfiguration _config;
    private readonly IConfigurationService _configurationService;
    private readonly IMemoryCache _memoryCache;
    private readonly IFileSaver _fileSaver;
    private readonly IMapper _mapper;
    /// <summary>
    /// Replaced with a newly built client on every remote call, so it only holds the most recent
    /// one.
    /// </summary>
    private UniqueMachineIdService.MachineIdService _service = null!;

    public ComputerInfoService(
        IConfiguration config,
        IConfigurationService configurationService,
        IComputerUniqueHashRepository computerUniqueHashRepository,
        IMemoryCache memoryCache,
        IFileSaver fileSaver,
        IMapper mapper,
        ILogger<ComputerInfoService> logger)
    {
        _config = config;
        _configurationService = configurationService;
        _memoryCache = memoryCache;
        _fileSaver = fileSaver;
        _mapper = mapper;
        _logger = logger;
        _computerUniqueHashRepository = computerUniqueHashRepository;
    }

    /// <summary>
    /// Deletes any previous report, runs one bash command list whose sections are labelled by echo
    /// lines, and saves its standard output through the file saver. Returns the file path, or the
    /// empty string if any step throws.
    /// </summary>
    public async Task<string> SaveComputerInfoAsync()
    {
        try
        {
            var fileName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "sys-info.txt");
            if (File.Exists(fileName))
                File.Delete(fileName);


            var startInfo = new ProcessStartInfo
            {
                FileName = "/bin/bash",
                Arguments =
                    "-c \"(echo *Информация о процессоре* ; lscpu ; echo *Информация об оперативной памяти* ; free ; echo  *Информация о пространстве на дисках* ; df -h ; echo *Информация о подключенных USB устройств* ; lsusb -vt ; echo *Информация об аудиоустройстве*  ; lspci | grep -i audio ; echo  *Информация об всех PCI устройств* ; lspci ; echo  *Информация о подключенных сканерах* ; scanimage -L ; echo *Информация о дополнительных настройках сканера* ; scanimage -A ; echo  *Информация о настроенных принтерах CUPS* ; ls /etc/cups/ppd ; echo *Информация о подключенных принтерах и их состоянии* ; lpstat -p ; echo *Информация о сетевом оборудовании* ; inxi -n)\"",
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            using var process = new Process
            {
                StartInfo = startInfo
            };
            _logger.LogInformation("start execute bash script");
            process.Start();
            // The output is read fully before waiting for exit. Because the commands are joined
            // with semicolons and the exit code is not inspected, a failing command does not stop
            // the rest.
            var res = await process.StandardOutput.ReadToEndAsync();
            await process.WaitForExitAsync();
            _logger.LogInformation("end execute bash script");
            _logger.LogInformation(res);
            _fileSaver.Save(fileName, res.ToBytes());
            // Описание команд и их результатов
            // lscpu - информация о процессоре https://help.ubuntu.ru/wiki/%D1%82%D1%8F%D0%BF%D0%BD%D0%B8%D0%BA/%D0%BF%D0%BE%D0%BB%D1%83%D1%87%D0%B5%D0%BD%D0%B8%D0%B5_%D0%B8%D0%BD%D1%84%D0%BE%D1%80%D0%BC%D0%B0%D1%86%D0%B8%D0%B8_%D0%BE_%D0%BA%D0%BE%D0%BC%D0%BF%D1%8C%D1%8E%D1%82%D0%B5%D1%80%D0%B5
            // free - информация об оперативной памяти  http://help.ubuntu.ru/wiki/%D1%82%D1%8F%D0%BF%D0%BD%D0%B8%D0%BA/%D0%BF%D0%BE%D0%BB%D1%83%D1%87%D0%B5%D0%BD%D0%B8%D0%B5_%D0%B8%D0%BD%D1%84%D0%BE%D1%80%D0%BC%D0%B0%D1%86%D0%B8%D0%B8_%D0%BE_%D0%BE%D0%BF%D0%B5%D1%80%D0%B0%D1%82%D0%B8%D0%B2%D0%BD%D0%BE%D0%B9_%D0%BF%D0%B0%D0%BC%D1%8F%D1%82%D0%B8_%D0%B8_swap
            // df -h - информация о свободном/занятом месте на устройстве  
            // lsusb -vt - информации об устройствах подключенных к USB-портам    
            // lspci | grep -i audio - аудиоустройствах
            // lspci - информация о PCI-устройствах компьютера https://help.ubuntu.ru/wiki/%D1%82%D1%8F%D0%BF%D0%BD%D0%B8%D0%BA/%D1%83%D1%81%D1%82%D1%80%D0%BE%D0%B9%D1%81%D1%82%D0%B2%D0%BE_%D0%BA%D0%BE%D0%BC%D0%BF%D1%8C%D1%8E%D1%82%D0%B5%D1%80%D0%B0/lspci
            // scanimage -L - список доступных многофункциональных устройств https://help.ubuntu.ru/wiki/%D1%82%D1%8F%D0%BF%D0%BD%D0%B8%D0%BA/%D1%80%D0%B0%D0%B1%D0%BE%D1%82%D0%B0_%D1%81%D0%BE_%D1%81%D0%BA%D0%B0%D0%BD%D0%BE%D0%BC/%D0%BF%D1%80%D0%BE%D0%B2%D0%B5%D1%80%D0%BA%D0%B0_%D0%BC%D0%BD%D0%BE%D0%B3%D0%BE%D1%84%D1%83%D0%BD%D0%BA%D1%86%D0%B8%D0%BE%D0%BD%D0%B0%D0%BB%D1%8C%D0%BD%D1%8B%D1%85_%D1%83%D1%81%D1%82%D1%80%D0%BE%D0%B9%D1%81%D1%82%D0%B2
            // scanimage -A - дополнительные настройки сканера
            // ls /etc/cups/ppd - конфигурации CUPS-принтеров 
            // inxi -n сетевое оборудование https://russianblogs.com/article/7187642621/  
            _logger.LogInformation("Сведения о компьютере сохранены");
            return fileName;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка сохранения сведений о компьютере");
            return string.Empty;
        }
    }

    public async Task<string> GetUmiVersionAsync()
    {
        try
        {
            var umiBaseUrl = _config["UmiWebApiBaseUrl"];
            _service = new UniqueMachineIdService.MachineIdService(umiBaseUrl, new HttpClient());
            var v = await _service.VersionAsync();
            return v.Version;
        }
        catch (Exception)
        {
            // Any failure in building the client or calling the service yields this fixed version
            // instead of an exception.
            return "1.0.0.0";
        }
    }

    /// <summary>
    /// Maps the cached system data with AutoMapper and adds the current machine and user names;
    /// throws if the system data cannot be fetched.
    /// </summary>
    public async Task<ComputerInfo> GetComputerInfoAsync()
    {
        var info = await GetSysInfoAsync();
        var result = _mapper.Map<ComputerInfo>(info);
        result.ComputerName = Environment.MachineName;
        result.UserName = Environment.UserName;
        return result;
    }

    public async Task<string> GetComputerUniqueHashAsync()
    {
        // Precedence: a non-empty ComputerUniqueHash setting wins outright. Otherwise the
        // repository hash is used, on its own unless IsCompositeHash is set.
        var fromConfig = _config["ComputerUniqueHash"];
        if (!string.IsNullOrEmpty(fromConfig))
        {
            return fromConfig;
        }
        var dbHash = await _computerUniqueHashRepository.GetComputerUniqueHashAsync();
        if (!_configurationService.IsCompositeHash)
        {
            return dbHash;
        }
        var osHash = await GetComputerUniqueHash();
        // Composite mode appends the service hash to the repository hash and digests the joined
        // text through GetMd5Hash. A null service result contributes nothing, so the digest then
        // covers the repository hash alone.
        return (dbHash + osHash?.Hash).GetMd5Hash();
    }

    public virtual async Task<string> GetComputerUniqueHashValueAsync()
    {
        // Returns the raw Value of the service hash result, read from the same cache entry that
        // the composite hash path uses.
        return (await GetComputerUniqueHash())?.Value;
    }

    public async Task<string> GetMachineIdAsync()
    {
        return (await GetSysInfoAsync()).MachineID;
    }

    public async Task<LinuxSystemData> GetSysDataAsync()
    {
        var info = await GetSysInfoAsync();
        return _mapper.Map<LinuxSystemData>(info);
    }

    /// <summary>
    /// Picks the ready drive whose root is the longest prefix of the application directory. For
    /// example, with base /opt/app/ and roots / and /opt/, /opt/ wins by length. Returns 0 when no
    /// drive matches.
    /// </summary>
    public long GetFreeSpace()
    {
        string currentPath = AppContext.BaseDirectory;
        var device = DriveInfo.GetDrives().Where(d => d.IsReady && currentPath.StartsWith(d.RootDirectory.FullName))
            .MaxBy(d => d.RootDirectory.FullName.Length);
        return device?.AvailableFreeSpace ?? 0;
    }

    private async Task<UniqueMachineIdService.LinuxSystemData> GetSysInfoAsync()
    {
        // Cached under the sys-info key with no expiration options, so after the first success
        // every caller gets the same object until the cache drops it. Failures are logged and
        // rethrown, wrapped around the cause.
        if (!_memoryCache.TryGetValue("sys-info", out UniqueMachineIdService.LinuxSystemData info))
        {
            try
            {
                var umiBaseUrl = _config["UmiWebApiBaseUrl"];
                _service = new UniqueMachineIdService.MachineIdService(umiBaseUrl, new HttpClient());
                info = await _service.ComputerInfoAsync();
                _memoryCache.Set("sys-info", info);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Не удалось получить информацию о компьютере.");
                throw new Exception("Не удалось получить информацию о компьютере.", ex);
            }
        }

        return info;
    }

    private async Task<UniqueMachineIdService.ComputerUniqueHash> GetComputerUniqueHash()
    {
        // Uses the same caching pattern under the computerUniqueHash key. On failure, the message
        // is logged and a new exception with a fixed text is thrown.
        if (!_memoryCache.TryGetValue("computerUniqueHash", out UniqueMachineIdService.ComputerUniqueHash result))
        {
            try
            {
                var umiBaseUrl = _config["UmiWebApiBaseUrl"];
                _service = new UniqueMachineIdService.MachineIdService(umiBaseUrl, new HttpClient());
                result = await _service.GetHashAsync();
                _memoryCache.Set("computerUniqueHash", result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex.Message, ex);
                throw new Exception("Не удалось получить идентификатор компьютера.");
            }
        }

        return result;
    }
}
