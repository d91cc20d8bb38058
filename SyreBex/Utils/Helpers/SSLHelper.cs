/*
 * Checks HTTPS server certificates through a single shared instance whose method has the shape of
 * a RemoteCertificateValidationCallback.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// HTTPS 服务器证书校验
    /// </summary>
    public class SSLHelper
    {
        /// <summary>
        /// Created once, when the type is first used. GetInstance always returns this object.
        /// </summary>
        private static readonly SSLHelper instance = new SSLHelper();

        public static SSLHelper GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 只接受系统校验通过（证书链、域名都无错误）的服务器证书
        /// </summary>
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // Any flag at all, whether a missing certificate, a name mismatch or chain errors,
            // rejects the certificate.
            if (errors != SslPolicyErrors.None)
            {
                // The flags are logged by their enum names, combined when more than one is set.
                LogHelper.WriteErrorLog("[SSLHelper] certificate refused:" + errors);
                return false;
            }
            return true;
        }
    }
}
