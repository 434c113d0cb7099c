namespace ExamManagement.Domain.Shared.Enums
{
    /// <summary>
    /// Region code of the station (the package's RegionCode, 01..99).
    /// </summary>
    public enum StationRegion
    {
    }
}
