/*
 * Treats two form QR infos as belonging to one set when every printed field matches. Key and page
 * number are left out of the comparison, so different pages of the same set compare equal.
 */
namespace Scan.Domain.Utils;

public class FormQrInfoBySetEqualityComparer : IEqualityComparer<FormQrInfo>
{
    public bool Equals(FormQrInfo x, FormQrInfo y)
    {
        // A null on either side gives false, even when both are null.
        if (x == null || y == null)
        {
            return false;
        }

        return x.BlankType == y.BlankType &&
               x.BlankSubType == y.BlankSubType &&
               x.SubjectCode == y.SubjectCode &&
               x.FullPageCount == y.FullPageCount &&
               x.ExamDate == y.ExamDate &&
               x.SubjectCode == y.SubjectCode &&
               x.RegionCode == y.RegionCode &&
               x.StationCode == y.StationCode &&
               x.AuditoryCode == y.AuditoryCode &&
               x.GVE == y.GVE &&
               x.BlankPrintDateTime == y.BlankPrintDateTime;
    }

    public int GetHashCode(FormQrInfo obj)
    {
        if (obj == null)
        {
            return 0;
        }

        var hashCode = obj.BlankType.GetHashCode();

        unchecked
        {
            // Every field used in the hash also takes part in Equals, so items that are equal get
            // equal hashes. The string fields must be non-null here, which Parse ensures.
            return (obj.BlankSubType.GetHashCode() * 397) ^
                   (obj.SubjectCode.GetHashCode() * 397) ^
                   (obj.FullPageCount.GetHashCode() * 397) ^
                   (obj.ExamDate.GetHashCode() * 397) ^
                   (obj.SubjectCode.GetHashCode() * 397) ^
                   (obj.RegionCode.GetHashCode() * 397) ^
                   (obj.StationCode.GetHashCode() * 397) ^
                   (obj.AuditoryCode.GetHashCode() * 397) ^
                   (obj.GVE.GetHashCode() * 397) ^
                   (obj.BlankPrintDateTime.GetHashCode() * 397);
        }
    }
}
