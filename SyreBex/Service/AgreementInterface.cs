/*
 * Queries and records a user's acceptance of three agreement types on the agreement service. The
 * types are the codes in CLOUD_SPACE, CONSUMER_PRIVACY and CLOUD_PRIVACY, referred to throughout
 * by the letters a, b and c. CheckSignStatus calls GetAgreement, which sends an as.user.query
 * request with retries. getStatus and getStatusCode then turn the returned signInfo list into a
 * numeric code and a string of letters for the agreements that still need signing. SignAgreement
 * takes such a letter string and sends an as.user.sign request for the chosen types. Both requests
 * route certificate checks through CheckValidationResult by setting the ServicePointManager
 * callback first.
 */
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace SyreBex.Service
{
    public class AgreementInterface
    {
        /// <summary>
        /// Single shared instance, created by Instance on its first call and returned on every
        /// later call.
        /// </summary>
        private static AgreementInterface Agreement = null;
        /// <summary>
        /// Agreement type codes sent in each request and matched against the agrType text in
        /// replies: a is CLOUD_SPACE, b is CONSUMER_PRIVACY, c is CLOUD_PRIVACY.
        /// </summary>
        private static short? CLOUD_SPACE = 125;
        private static short? CONSUMER_PRIVACY = 10000;
        private static short CLOUD_PRIVACY = 10013;

        public static AgreementInterface Instance()
        {
            if (Agreement == null)
            {
                Agreement = new AgreementInterface();
            }
            return Agreement;
        }

        public object Serializers { get; private set; }

        /// <summary>
        /// 查询协议签署状态
        /// </summary>
        /// <returns></returns>
        public JObject CheckSignStatus(string at,string countryCode)
        {
            // Whichever branch runs, the result carries the three keys code, msg and services, all
            // as strings.
            JObject signInfo = new JObject();
            JObject agreementJson = GetAgreement(at,countryCode);
            // An empty object from GetAgreement, after every attempt came back empty or an
            // exception was logged, has no errorCode and falls to the final branch with code 1.
            if (agreementJson != null && agreementJson.ContainsKey("errorCode") && agreementJson["errorCode"] != null)
            {
                // errorCode 0 means the query succeeded; signInfo is then decoded into a status of
                // 100 to 108 and the letters of the agreements still to sign.
                if(agreementJson["errorCode"].ToString().Equals("0"))
                {
                    string services = "";
                    int status = getStatus(agreementJson["signInfo"].ToString(), out services);
                    signInfo.Add("services", services);
                    signInfo.Add("code", status.ToString());
                    signInfo.Add("msg", "");
                }
                else
                {
                    // A service-side error is passed through unchanged with its own code and
                    // message, and services left empty.
                    signInfo.Add("code", agreementJson["errorCode"].ToString());
                    signInfo.Add("msg", agreementJson["errorMessage"].ToString());
                    signInfo.Add("services", "");
                }
            }
            else
            {
                signInfo.Add("code", "1");
                signInfo.Add("msg", "");
                signInfo.Add("services", "");
            }
            return signInfo;
        }

        /// <summary>
        /// 查询协议签署状态
        /// </summary>
        /// <returns></returns>
        private JObject GetAgreement(string at,string countryCode)
        {
            JObject resInfo = new JObject();
            try
            {
                // All three agreement types are queried together for the same country code.
                List<QueryAgreement> agreements = new List<QueryAgreement>()
                {
                    new QueryAgreement(){agrType = CLOUD_SPACE,country = countryCode},
                    new QueryAgreement(){agrType = CONSUMER_PRIVACY,country = countryCode},
                    new QueryAgreement(){agrType = CLOUD_PRIVACY,country = countryCode}
                };
                RequestQueryInfo requestInfo = new RequestQueryInfo() { agrInfo = agreements };
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                // The request object becomes JSON and travels URL-encoded in the request query
                // parameter, next to the service name and access token.
                String requeststr = serializer.Serialize(requestInfo);

                StringBuilder parameter = new StringBuilder();
                parameter.Append("?nsp_svc=" + EncoderHelper.UrlEncode("as.user.query"))
                            .Append("&access_token=" + EncoderHelper.UrlEncode(at))
                            .Append("&request=" + EncoderHelper.UrlEncode(requeststr));
                string url = InterfaceDescription.AgreementUrl + parameter.ToString();

                // Set before sending so that certificate checks for this HTTPS call go through
                // SSLHelper.
                ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
                // The loop body runs at least once and at most RetryCount + 1 times: with
                // RetryCount 2, index becomes 1, 2, 3 and the loop stops after the third empty
                // reply. The first non-empty reply is parsed and ends the loop.
                int index = 0;
                do
                {
                    HttpWebRequest httpWebRequest = WebRequest.CreateHttp(url);
                    string jsonData = PCHttpResponse.GetResponseString("as.user.query", httpWebRequest, string.Empty, out var appStatusCode);
                    index++;
                    if (!string.IsNullOrEmpty(jsonData))
                    {
                        resInfo = JsonConvert.DeserializeObject<JObject>(jsonData);
                        break;
                    }
                }
                while (index <= Global.ShareData.PcclientProperties.RetryCount);
            }
            catch(Exception e)
            {
                // Exceptions are logged and not rethrown, so the caller gets either the parsed
                // reply or the empty JObject created above.
                LogHelper.WriteErrorLog(e);
            }
          
            return resInfo;
        }

        /// <summary>
        ///  应用签署用户协议声明
        /// </summary>
        /// <returns></returns>
        public async Task<JObject> SignAgreement(string at,string services, string countryCode,string languageCode,bool isAgree)
        {
            // The blocking HTTP work runs on a thread-pool thread. resInfo is captured and
            // replaced inside it, and because the task is awaited that assignment is finished
            // before resInfo is returned.
            JObject resInfo = new JObject();
            await Task.Run(()=> 
            {
                try
                {
                    List<SignAgreement> agreements = new List<SignAgreement>();
                    // Each letter present in services adds one agreement type, so "ac" from
                    // CheckSignStatus signs CLOUD_SPACE and CLOUD_PRIVACY. An empty string sends
                    // an empty signInfo list, other characters are ignored, and every entry gets
                    // the same isAgree value.
                    if (services.Contains("a"))
                        agreements.Add(new SignAgreement() { agrType = CLOUD_SPACE, country = countryCode, language = languageCode, isAgree = isAgree });
                    if (services.Contains("b"))
                        agreements.Add(new SignAgreement() { agrType = CONSUMER_PRIVACY, country = countryCode, language = languageCode, isAgree = isAgree });
                    if (services.Contains("c"))
                        agreements.Add(new SignAgreement() { agrType = CLOUD_PRIVACY, country = countryCode, language = languageCode, isAgree = isAgree });
                    RequestSignInfo requestInfo = new RequestSignInfo() { signInfo = agreements };
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    String requeststr = serializer.Serialize(requestInfo);

                    StringBuilder parameter = new StringBuilder();
                    parameter.Append("?nsp_svc=" + EncoderHelper.UrlEncode("as.user.sign"))
                                .Append("&access_token=" + EncoderHelper.UrlEncode(at))
                                .Append("&request=" + EncoderHelper.UrlEncode(requeststr));
                    string url = InterfaceDescription.AgreementUrl + parameter.ToString();

                    ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
                    int index = 0;
                    // Same retry rule as GetAgreement: up to RetryCount + 1 attempts, stopping at
                    // the first non-empty reply.
                    do
                    {
                        HttpWebRequest httpWebRequest = WebRequest.CreateHttp(url);
                        string jsonData = PCHttpResponse.GetResponseString("as.user.sign", httpWebRequest, string.Empty, out var appStatusCode);
                        index++;
                        if (!string.IsNullOrEmpty(jsonData))
                        {
                            resInfo = JsonConvert.DeserializeObject<JObject>(jsonData);
                            break;
                        }
                    }
                    while (index <= Global.ShareData.PcclientProperties.RetryCount);
                }
                catch (Exception e)
                {
                    // A null services string throws inside the try and ends up here, so the method
                    // returns an empty JObject.
                    LogHelper.WriteErrorLog(e);
                }
                return;
            });
            return resInfo;
        }

        /// <summary>
        /// Starts with every letter pending and removes the letter of each type found in the reply,
        /// keeping that entry's needSign flag. A type missing from the reply keeps the default flag
        /// true.
        /// </summary>
        private int getStatus(string signInfoList,out string services)
        {
            services = "abc";
            bool agreementStatusA = true,agreementStatusB = true,agreementStatusC = true;
            // An empty signInfo text returns 100, leaving services as abc.
            if (signInfoList.Equals(""))
            {
                return 100;
            }
           
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            List<AgreementInfoVo> agreementlist = serializer.Deserialize<List<AgreementInfoVo>>(signInfoList);
            foreach (AgreementInfoVo item in agreementlist)
            {
                // agrType arrives as text, so each code is compared in string form, for example
                // "125" for CLOUD_SPACE.
                if (item.agrType.Equals(CLOUD_SPACE.ToString()))
                {
                    agreementStatusA = item.needSign;
                    services = services.Replace("a","");
                }
                if (item.agrType.Equals(CONSUMER_PRIVACY.ToString()))
                {
                    agreementStatusB = item.needSign;
                    services = services.Replace("b", "");
                }
                if (item.agrType.Equals(CLOUD_PRIVACY.ToString()))
                {
                    agreementStatusC = item.needSign;
                    services = services.Replace("c", "");
                }
            }
            // Fewer than three entries returns 100, with services holding only the letters of the
            // missing types. For example, if only 125 and 10000 come back, services is "c".
            if (agreementlist.Count < 3)
            {
                return 100;
            }
            // Otherwise services is overwritten by getStatusCode from the three needSign flags.
            return getStatusCode(agreementStatusA, agreementStatusB, agreementStatusC,out services);
        }

        /// <summary>
        /// Maps the three flags to a code plus the letters that still need signing: abc gives 107,
        /// ab 104, ac 105, a 101, b 102, bc 106, c 103, and none gives an empty string with 108.
        /// Every combination assigns a code, so -1 is never returned.
        /// </summary>
        private static int getStatusCode(bool agra, bool agrb, bool agrc,out string services)
        {
            int code = -1;
            if (agra)
            {
                if (agrb)
                {
                    if (agrc)
                    {
                        services = "abc";
                        code = 107;
                    }
                    else
                    {
                        services = "ab";
                        code = 104;
                    }                   
                }
                else if (agrc)
                {
                    services = "ac";
                    code = 105;
                }
                else
                {
                    services = "a";
                    code = 101;
                }
            }
            else if (agrb)
            {
                if (!agrc)
                {
                    services = "b";
                    code = 102;
                }
                else
                {
                    services = "bc";
                    code = 106;
                }
                    
            }
            else if(agrc)
            {
                services = "c";
                code = 103;
            }
            else
            {
                services = "";
                code = 108;
            }
            return code;
        }

        /// <summary>
        /// Hands certificate validation for the agreement requests to the shared SSLHelper
        /// instance.
        /// </summary>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return SSLHelper.GetInstance().CheckValidationResult(sender, certificate, chain, errors);
        }
    }
}
