/*
 * Bundles a scanned file's bytes with its scan id, template name, blank type, subtype and page
 * number; the global using makes System, and so Guid, visible across the project.
 */
global using System;

namespace Recognition.Application.Contracts.Models;

public class RecognitionInput
{
    public Guid ScanId { get; set; }

    public byte[] File { get; set; }

    public string TemplateName { get; set; }

    public string BlankType { get; set; }

    public int BlankSubType { get; set; }

    public int PageNumber { get; set; }
}
