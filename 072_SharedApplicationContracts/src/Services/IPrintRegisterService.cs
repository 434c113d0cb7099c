/*
 * Writes and reads Dbo2 and Kim numbers, each call taking a PrintRegisterArgument whose options
 * name the registry files. The setters return a bool, and the readers return either one number or
 * a list of them.
 */
using Shared.Application.Contracts.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Application.Contracts.Services;

public interface IPrintRegisterService
{
    Task<bool> SetDbo2Number(PrintRegisterArgument argument);

    Task<string> ReadDbo2Number(PrintRegisterArgument argument);

    Task<IEnumerable<string>> ReadDbo2NumberList(PrintRegisterArgument argument);

    Task<bool> SetKimNumber(PrintRegisterArgument argument);

    Task<string> ReadKimNumber(PrintRegisterArgument argument);

    Task<IEnumerable<string>> ReadKimNumberList(PrintRegisterArgument argument);
}
