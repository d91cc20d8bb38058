/*
 * Uploads operation-log and user-behaviour batches over HTTP. GetPostData wraps events in a
 * header/event envelope and compresses them with SharpZipLib's deflater. GetUBAPostData wraps them
 * under "events" and gzips them. Both builders also hand back a fresh request id for the caller to
 * send as a header. GetResponse and GetUBAResponse first make sure both server addresses are known
 * through InitServerDomain. That method asks a lookup service for the log server by the user's
 * country code and writes both addresses to the sync settings ini. The two send methods then POST
 * the body up to three times until one attempt returns 200. The static baseUri and app_ver are
 * filled only while empty, while ubaUri is reassigned on every init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using System.Threading;

namespace SyreBex.Service.OperationLog
{
    /// <summary>
    /// 日志点埋慧通上报请求类
    /// </summary>
    public class PushLogRequest
    {
        /// <summary>
        /// These service ids go into the "serviceid" field of the envelope built by
        /// GetPostData(object, string, out string).
        /// </summary>
        public const string SERVICEID_OPERQRT = "hmshioperqrt";
        public const string SERVICEID_MAINTQRT = "hmshimaintqrt";
        private const string sdk_name = "HiCloudPC";
        private const string sdk_ver = "1";
        private const string decive_type = "HiCloudPC";
        /// <summary>
        /// Holds the log server address returned by GetLogServerDomain. While the lookup keeps
        /// failing it stays empty, so each send repeats the lookup.
        /// </summary>
        private static string baseUri;
        private static string ubaUri;
        /// <summary>
        /// Cached from ShareData.UserPropertiesShow.Version on the first send made while that
        /// object exists, and null until then.
        /// </summary>
        private static string app_ver = null;
        /// <summary>
        /// Serializes GetRequestId so its 1 ms pause spaces out consecutive ids.
        /// </summary>
        private static readonly object locker_requestid = new object();

        /// <summary>
        /// Runs the first server lookup when the type is first used.
        /// </summary>
        static PushLogRequest()
        {
            InitServerDomain();
        }

        static bool InitServerDomain()
        {
            if (string.IsNullOrEmpty(baseUri))
            {
                // Blocks the calling thread until the lookup task ends. A null result leaves
                // baseUri empty, so the next call tries again.
                baseUri = GetLogServerDomain().Result;
            }
            ubaUri = InterfaceDescription.UBAUrl;

            // Both addresses go to the SyncSetting section on every init, even while baseUri is
            // still empty.
            var ini = new IniFileHelper(FileHelper.SettingSyncPath);
            ini.IniCheckOrAddValue("SyncSetting", "BaseUri", baseUri);
            ini.IniCheckOrAddValue("SyncSetting", "UBAUri", ubaUri);

            // Both addresses must be non-empty; otherwise the send methods return false without
            // posting.
            return !string.IsNullOrEmpty(baseUri) && !string.IsNullOrEmpty(ubaUri);
        }
        public static bool GetResponse(byte[] postdata, string loginterfacename, string requestId)
        {
            // While offline, the method returns false at once and makes no attempts.
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                return false;
            }
            if (!InitServerDomain())
            {
                return false;
            }

            if (string.IsNullOrEmpty(app_ver) && ShareData.UserPropertiesShow != null)
            {
                app_ver = ShareData.UserPropertiesShow.Version;
            }

            // Each non-200 status and each exception counts as one failed attempt, and the first
            // 200 ends the loop. For example, 500, then an exception, then 200 makes three
            // attempts and returns true. Three 500s return false.
            int trycount = 0;
            int statuscode = -1;
            const int retrycount = 3;
            while (trycount < retrycount)
            {
                try
                {
                    var request = WebRequest.CreateHttp(baseUri + loginterfacename);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    // The body is already compressed, so the length is that of the compressed
                    // bytes written below.
                    request.ContentLength = postdata.Length;
                    request.Headers.Add("Request-Id", requestId);
                    request.Headers.Add("App-Ver", app_ver);
                    request.Headers.Add("App-Id", "com.galvorio.cloud.pc");
                    request.Headers.Add("Sdk-Name", sdk_name);
                    request.Headers.Add("Sdk-Ver", sdk_ver);
                    request.Headers.Add("Device-Type", decive_type);
                    request.Timeout = 30000;
                    using (var requestStream = request?.GetRequestStream())
                    {
                        requestStream?.Write(postdata, 0, postdata.Length);
                    }

                    // Only the status written to statuscode decides success; the returned response
                    // text is ignored.
                    PCHttpResponse.GetResponseString(loginterfacename, request, string.Empty,out statuscode,postdata);

                    if (statuscode == 200)
                    {
                        LogHelper.WriteDebugLog($"PushLog Success,RequestId:{requestId}  {loginterfacename}");
                        break;
                    }
                    else
                    {
                        trycount++;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog($"upload uploadOperateLog err:{e.Message}");
                    trycount++;
                }
            }

            // statuscode starts at -1, so a run where no attempt reported a status still returns
            // false.
            if (statuscode != 200)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Follows the same online check, init and three-attempt loop as GetResponse, but posts to
        /// ubaUri with its own header set.
        /// </summary>
        public static bool GetUBAResponse(byte[] postdata, string loginterfacename, string requestId)
        {
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                return false;
            }
            if (!InitServerDomain())
            {
                return false;
            }

            if (string.IsNullOrEmpty(app_ver) && ShareData.UserPropertiesShow != null)
            {
                app_ver = ShareData.UserPropertiesShow.Version;
            }

            int trycount = 0;
            int statuscode = -1;
            const int retrycount = 3;
            while (trycount < retrycount)
            {
                try
                {
                    var request = WebRequest.CreateHttp(ubaUri + loginterfacename);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.ContentLength = postdata.Length;
                    request.UserAgent = "UA";
                    request.Headers.Add("X-ReqID", requestId);
                    request.Headers.Add("X-AppID", "com.galvorio.cloud.pc");
                    request.Headers.Add("X-Model", ShareData.PCModel);
                    request.Headers.Add("X-AppVer", app_ver);
                    // X-UDID is the SHA256Encrypt result of the UTF-8 bytes of the encrypted MAC
                    // string.
                    request.Headers.Add("X-UDID", EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(ShareData.MacAddressEncrypt)));
                    request.Headers.Add("X-AccountID", ShareData.UserInfo.UserId);
                    request.Headers.Add("X-RomVer", OSHelper.GetOSVersion());
                    request.Headers.Add("X-Lang", ShareData.UserPropertiesShow.Language);
                    request.Headers.Add("X-DeliveryPlace", "CN");
                    // Declares the gzip encoding produced by GetUBAPostData's GZipCompress.
                    request.Headers.Add(HttpRequestHeader.ContentEncoding, "gzip");

                    string appid = "8";
                    string uuid = OSHelper.GetBiosSerialNumber();
                    string deviceid_siganstr = EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(uuid));
                    string appidsn = "";
                    // The AT is URL-encoded, and an empty or null encoding becomes "".
                    string appat = string.IsNullOrEmpty(EncoderHelper.UrlEncode(ShareData.UserInfo.AT)) ? "" : EncoderHelper.UrlEncode(ShareData.UserInfo.AT);
                    string studyappappid = "YOUR_APP_ID";

                    // The five fields are joined with colons, and the result is Base64-encoded for
                    // the Authorization header. appidsn is always empty, so with an empty token
                    // the raw value ends in "::" after the app id field.
                    var sidHeaderRawValue = appid + ":" + deviceid_siganstr + ":" + studyappappid + ":" + appidsn + ":" + appat;
                    request.Headers.Add("Authorization", Convert.ToBase64String(Encoding.UTF8.GetBytes(sidHeaderRawValue)));
                    request.Headers.Add("x-hw-auth-version", "1");
                    request.Timeout = 30000;
                    using (var requestStream = request?.GetRequestStream())
                    {
                        requestStream?.Write(postdata, 0, postdata.Length);
                    }

                    PCHttpResponse.GetResponseString(loginterfacename, request, string.Empty, out statuscode, postdata);

                    if (statuscode == 200)
                    {
                        LogHelper.WriteDebugLog($"PushLog Success,RequestId:{requestId}  {loginterfacename}");
                        break;
                    }
                    else
                    {
                        trycount++;
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog($"upload uploadOperateLog err:{e.Message}");
                    trycount++;
                }
            }

            if (statuscode != 200)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取操作日志上报服务器地址
        /// </summary>
        public static Task<string> GetLogServerDomain()
        {
            // Runs on a task and returns null if user info or the country code is missing, if an
            // exception occurs, if resultcode is not "0" or if serverUrl is absent.
            return Task.Factory.StartNew(() =>
            {
                string logServerDomain=null;
                try
                {
                    if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.CountryCode))
                    {
                        return logServerDomain;
                    }

                    var request = WebRequest.CreateHttp($"{InterfaceDescription.OperqrtServerIdUrl}/getServerInfo");
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    // The country code is put into the JSON text as it is, without escaping.
                    string bodyString = $"{{\"isoCode\":\"{ShareData.UserInfo.CountryCode}\"}}";

                    byte[] bodyData = Encoding.UTF8.GetBytes(bodyString);
                    using (var requestStream = request?.GetRequestStream())
                    {
                        requestStream?.Write(bodyData, 0, bodyData.Length);
                    }

                    int statuscode = 0;
                    string resString = PCHttpResponse.GetResponseString("/getServerInfo", request, string.Empty,out statuscode,bodyData);
                    if (!string.IsNullOrEmpty(resString))
                    {
                        // The reply must be a flat JSON object. A nested object value makes
                        // deserialization throw, and the catch below turns that into null.
                        Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(resString);
                        if (dic.ContainsKey("resultcode") && dic["resultcode"].Equals("0"))
                        {
                            if (dic.ContainsKey("serverUrl"))
                            {
                                logServerDomain = dic["serverUrl"];
                            }   
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog($"[PushLogRequest] uploadOperateLog Error msg:{ex.Message}");
                }
                return logServerDomain;
            });
        }

        /// <summary>
        /// A fresh request id, the service id and a timestamp of now go into "header", and logdatas
        /// goes into "event". The serialized JSON is then deflate-compressed.
        /// </summary>
        public static byte[] GetPostData(object logdatas, string serviceid, out string requestid)
        {
            requestid = GetRequestId();
            var headers = new Dictionary<string, object>
            {
                { "Request-Id", requestid },
                { "App-Id", "com.galvorio.cloud.pc" },
                { "serviceid", serviceid },
                { "timestamp", TimeHelper.GetTimeStamp(DateTime.Now) }
            };
            string postdata = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {"header",headers },
                {"event",logdatas }
            });
            return Deflater(postdata);
        }

        /// <summary>
        /// The request id is returned only through the out parameter and is not placed in the body.
        /// </summary>
        public static byte[] GetUBAPostData(object logdatas, out string requestid)
        {
            requestid = GetRequestId();
            string postdata = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {"events",logdatas }
            });
            return GZipCompress(postdata);
        }

        /// <summary>
        /// The string is compressed exactly as given, with no envelope and no request id.
        /// </summary>
        public static byte[] GetPostData(string logdata)
        {
           return Deflater(logdata);
        }

        private static byte[] Deflater(string strSource)
        {
            byte[] src = Encoding.UTF8.GetBytes(strSource);
            MemoryStream resultStream = new MemoryStream();
            // Closing the deflater finishes the compressed data and also closes resultStream.
            // ToArray still works on a closed MemoryStream, so the bytes are read afterward.
            using (DeflaterOutputStream zipStream = new DeflaterOutputStream(resultStream))
            {
                zipStream.Write(src, 0, src.Length);
                zipStream.Flush();
                zipStream.Close();
            }

            return resultStream.ToArray();
        }

        private static byte[] GZipCompress(string strSource)
        {
            byte[] src = Encoding.UTF8.GetBytes(strSource);
            using (MemoryStream ms = new MemoryStream())
            {
                using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
                {
                    gzip.Write(src, 0, src.Length);
                    gzip.Flush();
                    // The gzip stream must close before ToArray so its trailer is written into ms.
                    gzip.Close();
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The id is the encrypted MAC string followed by 18 digits of local time down to
        /// ten-thousandths of a second. Under the lock, each call first sleeps 1 ms, which keeps
        /// consecutive calls from reading the same instant.
        /// </summary>
        public static string GetRequestId()
        {
            lock (locker_requestid)
            {
                //生成请求ID分配编号，可能会有并发问题
                Thread.Sleep(TimeSpan.FromMilliseconds(1));
                string macAddress = ShareData.MacAddressEncrypt;
                DateTime currentTime = DateTime.Now;
                return macAddress + currentTime.ToString("yyyyMMddHHmmssffff", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            }
        }
    }
}
