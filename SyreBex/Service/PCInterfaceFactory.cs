/*
 * Maps the enum type of a request type to a base address or a specialized request class, then runs
 * the call. Both HttpRequest overloads create a fresh request object per call, so cancel flags,
 * status codes and headers are not carried between calls. The first overload differs only in
 * discarding the trace id.
 */
using System;
using System.Collections.Generic;
using SyreBex.Model;

namespace SyreBex.Service
{
    /// <summary>
    /// 按请求类别创建接口请求（决定基地址和请求方式）并发送
    /// </summary>
    public class PCInterfaceFactory
    {
        private static readonly PCInterfaceFactory instance = new PCInterfaceFactory();

        public static PCInterfaceFactory Instance
        {
            get { return instance; }
        }

        public PCHttpRequest<T> CreateHttpRequest<T>(Enum requestType)
        {
            // Matching uses the enum type of requestType, not its value, so every member of one
            // enum goes to the same server.
            switch (requestType)
            {
                // NSP calls need their own URL and form-body rules, so they get NSPPCRequest,
                // which targets NspUrl.
                case NSPRequestType _:
                    return new NSPPCRequest<T>();
                case CloudPhotoInterfaceType _:
                    return new CloudPhotoPCRequest<T>();
                case DriveRequestType _:
                    return new PCHttpRequest<T>(InterfaceDescription.SyncServerUrl);
                case CloudPhotoRequestType _:
                    return new PCHttpRequest<T>(InterfaceDescription.CloudPhotoV2Url);
                case PortalRequestType _:
                // Both portal enum types share PortalServerUrl.
                case PortalInferfaceType _:
                    return new PCHttpRequest<T>(InterfaceDescription.PortalServerUrl);
                case BasicType _:
                    return new PCHttpRequest<T>(InterfaceDescription.BasicUrl);
                case BusinessType _:
                    return new PCHttpRequest<T>(InterfaceDescription.BusinessUrl);
                default:
                    // Any other enum type throws ArgumentException before anything is sent.
                    throw new ArgumentException("no server for request type " + requestType.GetType().Name);
            }
        }

        /// <summary>
        /// 发送请求。method 为空时有请求体用 POST，否则用 GET；query 为空时地址取请求类别上的接口地址
        /// </summary>
        public T HttpRequest<T>(Enum requestType, object body = null, string method = null, ErrorModel errorModel = null, Dictionary<string, string> headers = null, string query = null)
        {
            string traceId;
            return HttpRequest<T>(requestType, out traceId, body, method, errorModel, headers, query);
        }

        /// <summary>
        /// 同上，并返回本次请求的 trace id
        /// </summary>
        public T HttpRequest<T>(Enum requestType, out string traceId, object body = null, string method = null, ErrorModel errorModel = null, Dictionary<string, string> headers = null, string query = null)
        {
            PCHttpRequest<T> request = CreateHttpRequest<T>(requestType);
            // Example: no method with a body gives POST, no method and no body gives GET, and an
            // explicit method is used as given.
            T result = request.HttpRequest(requestType, method ?? (body == null ? "GET" : "POST"), body, errorModel, headers, query);
            // TraceId is read after the call, so it is the id created for this request.
            traceId = request.TraceId;
            return result;
        }
    }
}
