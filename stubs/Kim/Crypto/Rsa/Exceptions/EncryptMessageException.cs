// Replaces part of the outside Kim library: the error of message encryption in the RSA version.
using Kim.Crypto.Interfaces.Exceptions;

namespace Kim.Crypto.Rsa.Exceptions;

public class EncryptMessageException(string message, Exception inner = null) : CryptoServiceException(message, inner);
