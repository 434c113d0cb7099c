// Replaces part of the outside Kim library: the errors of message encryption for receivers.
using Kim.Crypto.Interfaces.Exceptions;

namespace Kim.Crypto.Gost.Exceptions;

/// <summary>A receiver's certificate holds no GOST R 34.10-2012 public key.</summary>
public class PublicKeyException(string message, Exception inner = null) : CryptoServiceException(message, inner);

/// <summary>The key agreement with a receiver's key failed.</summary>
public class AgreeKeyContextException(string message, Exception inner = null) : CryptoServiceException(message, inner);

/// <summary>A session key could not be made, wrapped or unwrapped.</summary>
public class SessionKeyException(string message, Exception inner = null) : CryptoServiceException(message, inner);
