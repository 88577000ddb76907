/*
 * Adds a certificate check to an HttpClientHandler that accepts a server chain rooted in the
 * embedded ISRG Root X1 even when the device's own store lacks that root. The PEM text is parsed
 * once into a static certificate. On each TLS handshake the callback first keeps the platform's
 * verdict. It rebuilds the chain against that single custom root only when the failure is a chain
 * error limited to an untrusted or partial chain.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace WasteXApp.Helper
{
    /// <summary>
    /// Trusts servers whose certificate chain ends in Let's Encrypt's root ISRG Root X1 on devices
    /// whose certificate store lacks it.
    /// </summary>
    public static class LetsEncryptRootCertificates
    {
        const string IsrgRootX1 = @"-----BEGIN CERTIFICATE-----
MIIFazCCA1OgAwIBAgIRAIIQz7DSQONZRGPgu2OCiwAwDQYJKoZIhvcNAQELBQAw
TzELMAkGA1UEBhMCVVMxKTAnBgNVBAoTIEludGVybmV0IFNlY3VyaXR5IFJlc2Vh
cmNoIEdyb3VwMRUwEwYDVQQDEwxJU1JHIFJvb3QgWDEwHhcNMTUwNjA0MTEwNDM4
WhcNMzUwNjA0MTEwNDM4WjBPMQswCQYDVQQGEwJVUzEpMCcGA1UEChMgSW50ZXJu
ZXQgU2VjdXJpdHkgUmVzZWFyY2ggR3JvdXAxFTATBgNVBAMTDElTUkcgUm9vdCBY
MTCCAiIwDQYJKoZIhvcNAQEBBQADggIPADCCAgoCggIBAK3oJHP0FDfzm54rVygc
h77ct984kIxuPOZXoHj3dcKi/vVqbvYATyjb3miGbESTtrFj/RQSa78f0uoxmyF+
0TM8ukj13Xnfs7j/EvEhmkvBioZxaUpmZmyPfjxwv60pIgbz5MDmgK7iS4+3mX6U
A5/TR5d8mUgjU+g4rk8Kb4Mu0UlXjIB0ttov0DiNewNwIRt18jA8+o+u3dpjq+sW
T8KOEUt+zwvo/7V3LvSye0rgTBIlDHCNAymg4VMk7BPZ7hm/ELNKjD+Jo2FR3qyH
B5T0Y3HsLuJvW5iB4YlcNHlsdu87kGJ55tukmi8mxdAQ4Q7e2RCOFvu396j3x+UC
B5iPNgiV5+I3lg02dZ77DnKxHZu8A/lJBdiB3QW0KtZB6awBdpUKD9jf1b0SHzUv
KBds0pjBqAlkd25HN7rOrFleaJ1/ctaJxQZBKT5ZPt0m9STJEadao0xAH0ahmbWn
OlFuhjuefXKnEgV4We0+UXgVCwOPjdAvBbI+e0ocS3MFEvzG6uBQE3xDk3SzynTn
jh8BCNAw1FtxNrQHusEwMFxIt4I7mKZ9YIqioymCzLq9gwQbooMDQaHWBfEbwrbw
qHyGO0aoSCqI3Haadr8faqU9GY/rOPNk3sgrDQoo//fb4hVC1CLQJ13hef4Y53CI
rU7m2Ys6xt0nUW7/vGT1M0NPAgMBAAGjQjBAMA4GA1UdDwEB/wQEAwIBBjAPBgNV
HRMBAf8EBTADAQH/MB0GA1UdDgQWBBR5tFnme7bl5AFzgAiIyBpY9umbbjANBgkq
hkiG9w0BAQsFAAOCAgEAVR9YqbyyqFDQDLHYGmkgJykIrGF1XIpu+ILlaS/V9lZL
ubhzEFnTIZd+50xx+7LSYK05qAvqFyFWhfFQDlnrzuBZ6brJFe+GnY+EgPbk6ZGQ
3BebYhtF8GaV0nxvwuo77x/Py9auJ/GpsMiu/X1+mvoiBOv/2X/qkSsisRcOj/KK
NFtY2PwByVS5uCbMiogziUwthDyC3+6WVwW6LLv3xLfHTjuCvjHIInNzktHCgKQ5
ORAzI4JMPJ+GslWYHb4phowim57iaztXOoJwTdwJx4nLCgdNbOhdjsnvzqvHu7Ur
TkXWStAmzOVyyghqpZXjFaH3pO3JLF+l+/+sKAIuvtd7u+Nxe5AW0wdeRlN8NwdC
jNPElpzVmbUq4JUagEiuTDkHzsxHpFKVK7q4+63SM1N95R1NbdWhscdCb+ZAJzVc
oyi3B43njTOQ5yOf+1CceWxG1bQVs5ZufpsMljq4Ui0/1lvh+wjChP4kqKOJ2qxq
4RgqsahDYVvTH9w7jXbyLeiNdd8XM2w9U/t7y0Ff/9yi0GE44Za4rF2LN9d11TPA
mRGunUHBcnWEvgJBQl9nJEiU0Zsnvgc/ubhPgXRR4Xq37Z0j4r7g1SgEEzwxA57d
emyPxgcYxn/eR44/KJ4EBs+lVDR3veyJm+kXQ99b21/+jh5Xos1AnX5iItreGCc=
-----END CERTIFICATE-----";

        /// <summary>
        /// Static readonly, so the PEM is parsed once per process and shared by every handler set
        /// up here; CreateFromPem throws on text that is not a valid certificate, which would fail
        /// the type's initialization.
        /// </summary>
        static readonly X509Certificate2 IsrgRootX1Certificate = X509Certificate2.CreateFromPem(IsrgRootX1);

        /// <summary>
        /// A chain without errors passes as usual; a chain that fails only for want of a trusted
        /// root passes when it builds up to ISRG Root X1; anything else fails.
        /// </summary>
        public static HttpClientHandler SetupTrustedCertificateHandling(HttpClientHandler handler)
        {
            // This replaces any callback already on the handler, and it has to be set before the
            // handler sends its first request.
            handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
            {
                // No errors means the platform already trusts the chain.
                if (errors == SslPolicyErrors.None)
                    return true;
                // A name mismatch, a missing certificate, or any chain status besides
                // UntrustedRoot and PartialChain (such as expiry or revocation) is rejected here,
                // so the custom root never overrides those. Example: RemoteCertificateChainErrors
                // with only UntrustedRoot goes on, but adding NotTimeValid returns false.
                if (errors != SslPolicyErrors.RemoteCertificateChainErrors
                    || chain.ChainStatus.Any(s => s.Status != X509ChainStatusFlags.UntrustedRoot && s.Status != X509ChainStatusFlags.PartialChain))
                    return false;

                using (var letsEncryptChain = new X509Chain())
                {
                    // CustomRootTrust makes the build accept only roots in CustomTrustStore,
                    // ignoring the system store.
                    letsEncryptChain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                    letsEncryptChain.ChainPolicy.CustomTrustStore.Add(IsrgRootX1Certificate);
                    // Revocation checking follows the platform chain's policy rather than being
                    // loosened.
                    letsEncryptChain.ChainPolicy.RevocationMode = chain.ChainPolicy.RevocationMode;
                    // The platform's extra certificates and every element of its partly built
                    // chain are offered, so the new build can use any intermediate already found.
                    letsEncryptChain.ChainPolicy.ExtraStore.AddRange(chain.ChainPolicy.ExtraStore);
                    foreach (var element in chain.ChainElements)
                        letsEncryptChain.ChainPolicy.ExtraStore.Add(element.Certificate);
                    // Build returns true only when the chain reaches ISRG Root X1 with no other
                    // error; the chain object is disposed afterwards.
                    return letsEncryptChain.Build(certificate);
                }
            };
            // Returning the same handler lets the call be nested in creating an HttpClient.
            return handler;
        }
    }
}
