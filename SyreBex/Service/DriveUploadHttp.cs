/*
 * Uploads one slice of a local file to an object-store address and encrypts it on the fly with
 * AES-CBC. The caller sets the slice with InitializeUploadData and then calls GetResponse.
 * GetResponse builds a PUT with the declared encrypted length, copies the slice through a
 * CryptoStream in 64 KB reads and returns the status code as text. IsStop may be set from another
 * thread: the setter aborts the request held in _request, and the copy loop checks the flag
 * between reads.
 */
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace SyreBex.Service
{
    /// <summary>
    /// 把文件的一个分片加密后 PUT 到存储地址（obsAddress 给出的地址和请求头）。
    /// 分片按 AES-CBC(PKCS7) 边读边加密，请求体长度为加密后的长度
    /// </summary>
    public class DriveUploadHttp
    {
        private const int BlockSize = 64 * 1024;

        private readonly string _url;
        private readonly Dictionary<string, string> _headers;
        private readonly string _host;
        private Stream _fileStream;
        private byte[] _skey;
        private byte[] _iv;
        private long _position;
        private int _length;
        private long _secretFileLength;
        /// <summary>
        /// Holds the request only while GetResponse runs, so the IsStop setter has something to
        /// abort; it is cleared in the finally block.
        /// </summary>
        private HttpWebRequest _request;
        private bool _isStop;

        /// <param name="url">上传地址</param>
        /// <param name="headers">存储服务要求的请求头</param>
        /// <param name="host">地址的主机被换成 CDN 时的原主机，作为 Host 头发送；为空时不设置</param>
        public DriveUploadHttp(string url, Dictionary<string, string> headers, string host)
        {
            _url = url;
            _headers = headers;
            _host = host;
        }

        /// <summary>
        /// 置为 true 时中止正在发送的请求
        /// </summary>
        public bool IsStop
        {
            get { return _isStop; }
            set
            {
                _isStop = value;
                // Copied to a local first, so a _request cleared by GetResponse between the null
                // check and Abort cannot cause a NullReferenceException.
                HttpWebRequest request = _request;
                if (value && request != null)
                {
                    request.Abort();
                }
            }
        }

        /// <summary>
        /// 要上传的分片：fileStream 中从 position 起 length 字节，用 skey/iv 加密，加密后为 secretFileLength 字节
        /// </summary>
        public void InitializeUploadData(Stream fileStream, byte[] skey, byte[] iv, long position, int length, long secretFileLength)
        {
            _fileStream = fileStream;
            _skey = skey;
            _iv = iv;
            _position = position;
            _length = length;
            _secretFileLength = secretFileLength;
        }

        /// <summary>
        /// 同步上传，返回 HTTP 状态码文本（如 "200"），没有应答或已停止时返回空串
        /// </summary>
        /// <param name="traceId">不为空时作为 x-hw-trace-id 发送</param>
        /// <param name="headers">另外要发送的请求头，可为 null</param>
        /// <param name="timeout">超时（毫秒）</param>
        public string GetResponse(string traceId, Dictionary<string, string> headers, int timeout)
        {
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(_url);
                _request = request;
                request.Method = "PUT";
                request.Timeout = timeout;
                // Must equal the encrypted size. PKCS7 in CBC mode pads to the next multiple of 16
                // and adds a whole block when the length is already a multiple, so 100 bytes
                // become 112 and 65536 become 65552. A different count makes the request fail.
                request.ContentLength = _secretFileLength;
                if (!string.IsNullOrEmpty(_host))
                {
                    request.Host = _host;
                }
                if (!string.IsNullOrEmpty(traceId))
                {
                    request.Headers["x-hw-trace-id"] = traceId;
                }
                // Stored headers are applied before per-call ones, so a per-call header replaces a
                // stored one with the same name.
                SetHeaders(request, _headers);
                SetHeaders(request, headers);
                // Checking here, before GetRequestStream, avoids opening a connection for an
                // upload that is already stopped.
                if (IsStop)
                {
                    return string.Empty;
                }
                using (var aes = new RijndaelManaged { Key = _skey, IV = _iv, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 })
                using (Stream requestStream = request.GetRequestStream())
                using (var cryptoStream = new CryptoStream(requestStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var buffer = new byte[BlockSize];
                    long sent = 0;
                    // Seeking to the slice start on every call lets a retry on the same instance
                    // resend the slice from its beginning.
                    _fileStream.Position = _position;
                    while (sent < _length && !IsStop)
                    {
                        // Each read takes at most 65536 bytes or whatever is left: a 150000-byte
                        // slice is read as 65536, 65536 and 18928.
                        int read = _fileStream.Read(buffer, 0, (int)Math.Min(BlockSize, _length - sent));
                        if (read <= 0)
                        {
                            break;
                        }
                        cryptoStream.Write(buffer, 0, read);
                        sent += read;
                    }
                    if (IsStop)
                    {
                        // Returning before FlushFinalBlock means no padded final block is written
                        // for a stopped upload.
                        request.Abort();
                        return string.Empty;
                    }
                    // Writes the last, padded block; without it the body would fall short of
                    // ContentLength.
                    cryptoStream.FlushFinalBlock();
                }
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return ((int)response.StatusCode).ToString();
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                LogHelper.WriteErrorLog("[DriveUploadHttp] " + ex.Status + ":" + ex.Message);
                if (response != null)
                {
                    response.Close();
                    // An error status is returned the same way as a success, for example "403", so
                    // only the text tells them apart, while an empty string means no response.
                    return ((int)response.StatusCode).ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[DriveUploadHttp] " + ex.Message);
            }
            finally
            {
                _request = null;
            }
            return string.Empty;
        }

        private static void SetHeaders(HttpWebRequest request, Dictionary<string, string> headers)
        {
            if (headers == null)
            {
                return;
            }
            foreach (var item in headers)
            {
                if (item.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.ContentType = item.Value;
                }
                else
                {
                    request.Headers[item.Key] = item.Value;
                }
            }
        }
    }
}
