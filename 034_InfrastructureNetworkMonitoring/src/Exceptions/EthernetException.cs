using System;

namespace Infrastructure.NetworkMonitoring.Exceptions;

/// <summary>
/// Custom exception for handling Ethernet-related issues.
/// </summary>
public class EthernetException : Exception
{
    /// <summary>
    /// InternetChecker throws this to signal a connected device, not an error.
    /// </summary>
    public EthernetException(string message = "EthernetException") : base(message) {}
}
