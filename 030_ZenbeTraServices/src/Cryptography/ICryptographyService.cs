namespace ZenbeTra.Services.Cryptography;

/// <summary>
/// Encrypts the values the settings services keep on disk or in the registry.
/// </summary>
public interface ICryptographyService
{
    byte[] Encrypt(byte[] data);

    byte[] Decrypt(byte[] data);
}
