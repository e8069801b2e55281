using System.Security.Cryptography;
using System.Text;
using ZenbeTra.Cryptography;

namespace ZenbeTra.Services.Cryptography;

/// <summary>
/// AES through CryptographyHelper, keyed for this user on this machine: settings copied to another
/// account or machine do not decrypt.
/// </summary>
public class CryptographyService : ICryptographyService
{
    private readonly byte[] _salt;
    private readonly byte[] _password;

    public CryptographyService()
    {
        var identity = Encoding.UTF8.GetBytes($"{Environment.MachineName}/{Environment.UserName}");
        _salt = SHA256.HashData(identity)[..16];
        _password = Encoding.UTF8.GetBytes("ZenbeTra.GlobalSettings");
    }

    public byte[] Encrypt(byte[] data) => CryptographyHelper.Encrypt(_salt, _password, data);

    public byte[] Decrypt(byte[] data) => CryptographyHelper.Decrypt(_salt, _password, data);
}
