// Replaces part of the outside Kim library: the error of a crypto operation.
namespace Kim.Crypto.Interfaces.Exceptions;

public class CryptoServiceException(string message, Exception inner = null) : Exception(message, inner);
