/*
 * What ITokenReader.Read returns for a key file: the region and station codes, the file name and
 * the CSP provider.
 */
using Kim.Crypto.Interfaces;

namespace Crypto.Application.Contracts.Models;

public class TokenFile
{
    public int RegionCode { get; set; }
    public int StationCode { get; set; }
    public string FileName { get; set; }
    public ICspProvider CspProvider { get; set; }
}
