/*
 * Single input for every IPrintRegisterService call: the numbers to write, a wave type flag, and
 * the options that name the registry files.
 */
using System.Collections.Generic;

namespace Shared.Application.Contracts.Models;

public class PrintRegisterArgument
{
    public IEnumerable<string> Numbers { get; set; }

    public bool IsStandardWaveType { get; set; }

    public ApplicationOptions Options { get; set; }
}
