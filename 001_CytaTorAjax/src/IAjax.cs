/*
 * Declares the contract and the data carried by an asynchronous JSON GET. The options pair a
 * success callback and an optional failure callback with an opaque caller state, which both
 * callbacks receive back unchanged. RequestState bundles those options with the WebClient that
 * performs the request.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace CytaTor.Ajax
{
    public class RequestState<TResponse>
    {
        public AjaxOptions<TResponse> Options;
        public WebClient Request;
    }

    /// <summary>
    /// As a struct, the options are copied when passed to Get or stored in RequestState.
    /// </summary>
    public struct AjaxOptions<TDataType>
    {
        public GetResponseCallback<TDataType> Callback { get; set; }
        public AjaxFailure FailureCallback { get; set; }
        public object State { get; set; }
    }

    public interface IAjax
    {
        void Get<TResponseType>(Uri requestUri, Dictionary<string, string> parameters, GetResponseCallback<TResponseType> callback, object state);
        void Get<TResponseType>(Uri requestUri, Dictionary<string, string> parameters, GetResponseCallback<TResponseType> callback, AjaxFailure failure, object state);
        void Get<TResponseType>(Uri requestUri, Dictionary<string, string> parameters, AjaxOptions<TResponseType> options);
    }

    public delegate void GetResponseCallback<TResponse>(TResponse responseData, object userState);
    public delegate void AjaxFailure(Exception exception, object userState);
}
