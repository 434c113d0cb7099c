/*
 * Chooses the encryption scheme in use; None is the zero default.
 */
namespace Shared.Application.Contracts.Enums
{
    public enum EncryptionType
    {
        None,
        Gost,
        Rsa,
        EgeGost,
        КриптоПро
    }
}
