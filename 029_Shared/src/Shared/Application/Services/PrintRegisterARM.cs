/*
 * Passes the print register calls of IPrintRegisterService on to the machine-id service. Each call
 * maps the argument with AutoMapper to the service's own PrintRegisterArgument, sends it through a
 * client built from UmiWebApiBaseUrl and returns the answer. The list readers then split the text
 * they read into lines.
 */
using AutoMapper;
using Microsoft.Extensions.Configuration;
using Shared.Application.Contracts.Models;
using Shared.Application.Contracts.Services;

namespace Shared.Application.Services;

/// <summary>
/// The print register of this computer, kept by the machine-id service (UmiWebApiBaseUrl) in its hidden
/// files, one number a line.
/// </summary>
internal class PrintRegisterARM : IPrintRegisterService
{
    private readonly IConfiguration _config;
    private readonly IMapper _mapper;

    public PrintRegisterARM(IConfiguration config, IMapper mapper)
    {
        _config = config;
        _mapper = mapper;
    }

    public Task<bool> SetDbo2Number(PrintRegisterArgument argument) => Service.SetDbo2NumberAsync(Map(argument));

    public Task<string> ReadDbo2Number(PrintRegisterArgument argument) => Service.ReadDbo2NumberAsync(Map(argument));

    public async Task<IEnumerable<string>> ReadDbo2NumberList(PrintRegisterArgument argument) =>
        Lines(await ReadDbo2Number(argument));

    public Task<bool> SetKimNumber(PrintRegisterArgument argument) => Service.SetKimNumberAsync(Map(argument));

    public Task<string> ReadKimNumber(PrintRegisterArgument argument) => Service.ReadKimNumberAsync(Map(argument));

    public async Task<IEnumerable<string>> ReadKimNumberList(PrintRegisterArgument argument) =>
        Lines(await ReadKimNumber(argument));

    /// <summary>
    /// Because this is a property, each access builds a new client and HttpClient from the current
    /// UmiWebApiBaseUrl.
    /// </summary>
    private UniqueMachineIdService.MachineIdService Service => new(_config["UmiWebApiBaseUrl"], new HttpClient());

    private UniqueMachineIdService.PrintRegisterArgument Map(PrintRegisterArgument argument) =>
        _mapper.Map<UniqueMachineIdService.PrintRegisterArgument>(argument);

    /// <summary>
    /// A null answer gives an empty array. "12\r\n 34\n\n" gives "12" and "34", because entries are
    /// trimmed of \r and spaces and empty ones are dropped.
    /// </summary>
    private static string[] Lines(string numbers) =>
        (numbers ?? string.Empty).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
