/*
 * Sends typed requests to the family-share address through the PCHttpRequest base class, adding a
 * bearer token, a trace id and a JSON content type to the base headers. Its two check overrides
 * accept any response without inspecting it.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Security;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using System.Net.Http;
using System.Net.Http.Headers;
using HttpClient = System.Net.Http.HttpClient;

namespace SyreBex.Service.FamilyShare
{
    /// <summary>
    /// 家庭成员空间服务器交互的
    /// </summary>
    public class FamilySharePCRequest<T> : PCHttpRequest<T>
    {
        /// <summary>
        /// Every instance is bound to InterfaceDescription.FamilyShareUrl as the base address
        /// handed to PCHttpRequest.
        /// </summary>
        public FamilySharePCRequest() : base(InterfaceDescription.FamilyShareUrl)
        { }

        /// <summary>
        /// 接口调用
        /// </summary>
        public T HttpRequest(FamilyShareType interfaceName, object postData, string method = "POST")
        {
            // The base call takes the method before the body, so this overload reorders them and
            // lets callers omit the method to get POST.
            return base.HttpRequest(interfaceName, method, postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            // The token is read from ShareData.UserInfo each time headers are built, so the header
            // is "Bearer " plus the current AT.
            Headers.Add("Authorization", GetAuthorizationHeader());
            Headers.Add("x-hw-trace-id", TraceId);
            Headers.Add("Content-Type", "application/json");
        }

        protected override bool CheckAT(T response)
        {
            return true;
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return true;
        }

        #region Private Functions
        private string GetAuthorizationHeader()
        {
            return "Bearer " + ShareData.UserInfo.AT;
        }
        #endregion
    }
}
