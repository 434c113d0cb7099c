/*
 * Test scanning state for one scanned auditorium exam: a completion flag and the scanner's name,
 * vendor and model.
 */
namespace Scan.Application.Contracts.Models
{
    public class TestScanningInfo
    {
        public int ScanAuditoriumExamId { get; set; }
        public bool Completed { get; set; }
        public string ScannerName { get; set; }
        public string ScannerVendor { get; set; }
        public string ScannerModel { get; set; }
    }
}
