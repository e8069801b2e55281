// Stand-in for the time-stamp authority (an RFC 3161 TSP server) that the agent's crypto library asks for
// the signature time stamp of a CAdES-T signature (CrossCryptoSettings:TspServerAddress). It answers the
// time-stamp queries POSTed to its loopback address with tokens signed by a key and certificate of its own
// (BouncyCastle's time-stamp generator).
using System.Net;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;

namespace TspServer.StandIn;

public sealed class TspServerStandIn : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly TimeStampResponseGenerator _generator;
    private long _serial;

    /// <summary>Answers time-stamp queries on the prefix, e.g. http://127.0.0.1:19304/.</summary>
    public TspServerStandIn(string prefix)
    {
        var keys = new ECKeyPairGenerator("ECDSA");
        keys.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
        var key = keys.GenerateKeyPair();
        var certificate = new X509V3CertificateGenerator();
        certificate.SetSerialNumber(BigInteger.One);
        certificate.SetIssuerDN(new X509Name("CN=Stand-in TSA"));
        certificate.SetSubjectDN(new X509Name("CN=Stand-in TSA"));
        certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        certificate.SetNotAfter(DateTime.UtcNow.AddYears(1));
        certificate.SetPublicKey(key.Public);
        certificate.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(KeyPurposeID.id_kp_timeStamping));
        var signer = certificate.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", key.Private));
        _generator = new TimeStampResponseGenerator(
            new TimeStampTokenGenerator(key.Private, signer, NistObjectIdentifiers.IdSha256.Id, "2.5.29.32.0"), TspAlgorithms.Allowed);
        _listener.Prefixes.Add(prefix);
        _listener.Start();
        _ = Task.Run(Serve);
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            using var query = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(query);
            byte[] reply;
            try
            {
                reply = _generator.Generate(new TimeStampRequest(query.ToArray()),
                    BigInteger.ValueOf(Interlocked.Increment(ref _serial)), DateTime.UtcNow).GetEncoded();
            }
            catch (Exception e)
            {
                reply = _generator.GenerateFailResponse(Org.BouncyCastle.Asn1.Cmp.PkiStatus.Rejection,
                    Org.BouncyCastle.Asn1.Cmp.PkiFailureInfo.BadRequest, e.Message).GetEncoded();
            }

            context.Response.ContentType = "application/timestamp-reply";
            await context.Response.OutputStream.WriteAsync(reply);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
