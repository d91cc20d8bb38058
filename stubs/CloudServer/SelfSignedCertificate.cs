// Part of the stub server: the self-signed certificate its log collector serves over TLS, made with
// BouncyCastle at its first use (the stand-alone server makes it when it starts).
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace CloudStub
{
    public static class SelfSignedCertificate
    {
        /// <summary>
        /// A new RSA key and a certificate signed with it, issued to the IP address (its common name
        /// and subject alternative name) for a year; the certificate carries its private key.
        /// </summary>
        public static X509Certificate2 Create(string address)
        {
            var random = new SecureRandom();
            var keyGenerator = new RsaKeyPairGenerator();
            keyGenerator.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

            var name = new X509Name("CN=" + address);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ProbablePrime(120, random));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(keys.Public);
            generator.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new GeneralName(GeneralName.IPAddress, address)));
            Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", keys.Private, random));

            // Through PKCS#12, the form in which X509Certificate2 takes a certificate with its key.
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry(address, new AsymmetricKeyEntry(keys.Private), new[] { new X509CertificateEntry(certificate) });
            using (var pfx = new MemoryStream())
            {
                store.Save(pfx, "stub".ToCharArray(), random);
                return new X509Certificate2(pfx.ToArray(), "stub", X509KeyStorageFlags.Exportable);
            }
        }
    }
}
