/*
 * Describes one print request for display: its creation time, type, printed numbers, status and
 * whether confirming or rejecting is allowed.
 */
using System;
using System.Collections.Generic;

namespace PrintDbo.Application.Contracts.Models;

public class Dbo2PrintRequest
{
    public int Id { get; set; }

    public DateTime CreateDate { get; set; }

    public string Type { get; set; }

    public bool IsStandardWaveType { get; set; }

    public List<string> Numbers { get; set; }

    /// <summary>
    /// Plain text, not the PrintStatus enum.
    /// </summary>
    public string Status { get; set; }

    public bool CanConfirm { get; set; }

    public bool CanReject { get; set; }
}
