using System;


namespace Recognition.Application.Contracts.Models;

public class RecognitionInput
{
    /// <summary>
    /// Id of the scan entry
    /// </summary>
    public Guid ScanId { get; set; }

    /// <summary>
    /// Binary-file
    /// </summary>
    public byte[] File { get; set; }

    /// <summary>
    /// Name of the template
    /// </summary>
    public string TemplateName { get; set; }

    /// <summary>
    /// Type of the blank
    /// </summary>
    public string BlankType { get; set; }

    /// <summary>
    /// Subtype of the blank
    /// </summary>
    public int BlankSubType { get; set; }

    /// <summary>
    /// 0 - first page
    /// 1 - second page
    /// </summary>
    public int PageNumber { get; set; }
}
