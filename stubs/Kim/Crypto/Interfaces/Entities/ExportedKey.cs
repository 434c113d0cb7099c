// Replaces part of the outside Kim library: a session key wrapped for one receiver's certificate.
namespace Kim.Crypto.Interfaces.Entities;

/// <summary>
/// The session key SystemIdentity, encrypted with GOST 28147-89 under the VKO GOST R 34.10-2012
/// agreement of an ephemeral key (PublicKey, SubjectPublicKeyInfo DER) with the receiver's key; Mac
/// is the GOST 28147-89 MAC of the session key under the same key-encryption key.
/// </summary>
public class ExportedKey
{
    public int SystemIdentity { get; set; }
    public string SerialNumber { get; set; }
    public byte[] EncryptedKey { get; set; }
    public byte[] PublicKey { get; set; }
    public byte[] Ukm { get; set; }
    public byte[] Mac { get; set; }
}
