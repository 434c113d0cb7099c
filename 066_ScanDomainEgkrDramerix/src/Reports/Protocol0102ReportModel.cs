using Reports.Domain.Contracts.Models;
using Reports.Domain.Contracts.Helpers;

namespace Scan.Domain.Egkr.Dramerix.Reports
{
    /// <summary>
    /// Model for report in a format that supports FastGRM Library
    /// </summary>
    public class Protocol0102ReportModel : ReportModel
    {
        /// <summary>
        /// The scanner name is the only field this report adds to the base model.
        /// </summary>
        public string Scanner { get; set; }
    }
}
