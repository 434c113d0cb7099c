/*
 * Decodes the 14-digit station field from a blank QR into numeric parts and can join them back
 * into one location string.
 */
namespace Scan.Domain.Utils;

using System.Text.RegularExpressions;

public class QrStationInfo
{
    /// <summary>
    /// Widths are 2 + 4 + 4 + 3 + 1, for 14 digits.
    /// </summary>
    private const string StationInfoPattern = @"^(?<region>\d{2})(?<ppe>\d{4})(?<auditory>\d{4})(?<sNum>\d{3})(?<isReserve>\d{1})$";

    private static readonly Regex Regex;

    /// <summary> Код региона </summary>
    public int Region { get; private set; }

    /// <summary> Код ППЭ </summary>
    public int Ppe { get; private set; }

    /// <summary> Код аудитории </summary>
    public int Auditory { get; private set; }

    /// <summary> Номер станции </summary>
    public int StationNumber { get; private set; }

    /// <summary> Резерв? </summary>
    public bool IsReserve { get; private set; }

    static QrStationInfo()
    {
        Regex = new Regex(StationInfoPattern);
    }

    public static QrStationInfo Parse(string stationInfoData)
    {
        var matches = Regex.Matches(stationInfoData);
        if (matches.Count != 1)
        {
            // Input that does not match gives an instance with zeros and false rather than null.
            return new QrStationInfo();
        }

        return new QrStationInfo
        {
            Region = int.Parse(matches[0].Groups["region"].Value),
            Ppe = int.Parse(matches[0].Groups["ppe"].Value),
            Auditory = int.Parse(matches[0].Groups["auditory"].Value),
            StationNumber = int.Parse(matches[0].Groups["sNum"].Value),
            IsReserve = string.Equals(matches[0].Groups["isReserve"].Value, "1")
        };
    }

    public string GetLocation()
    {
        // The numbers are joined without padding, so leading zeros are lost. Region 5, Ppe 12,
        // Auditory 3, StationNumber 7 with reserve set gives "512371".
        return $"{Region}{Ppe}{Auditory}{StationNumber}{Convert.ToInt32(IsReserve)}";
    }
}
