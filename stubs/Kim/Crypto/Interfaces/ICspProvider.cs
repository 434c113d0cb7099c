// Replaces part of the outside Kim library: a key container (token) and the messages of its check.
namespace Kim.Crypto.Interfaces;

public interface ICspProvider
{
    string Container { get; }
    string Provider { get; }
}

/// <summary>Lower values are more serious.</summary>
public enum CheckCspMessageLevel
{
    error = 0,
    warning = 1,
    info = 2
}

public interface ICspMessage
{
    void Message(string message, CheckCspMessageLevel icon, int containerHash);
}
