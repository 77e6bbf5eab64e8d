/*
 * Issues asynchronous HTTP GETs and passes the JSON-decoded reply to caller callbacks. Each Get
 * overload folds its arguments into an AjaxOptions, appends any parameters to the URI as query
 * values, and starts a read on a new WebClient whose async user state carries those options. On
 * completion, a request error or a body that fails to deserialize goes to the optional failure
 * callback. Otherwise the decoded object goes to the success callback, together with the caller's
 * state.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CytaTor.UriBuddy;

namespace CytaTor.Ajax
{
    public class AjaxBuddy : IAjax
    {
        /// <summary>
        /// This overload sets no failure callback, so request and decoding errors reach nobody.
        /// </summary>
        public void Get<TResponseType>(Uri requestUri, Dictionary<string, string> parameters, GetResponseCallback<TResponseType> callback, object state)
        {
            var options = new AjaxOptions<TResponseType>
                              {
                                  Callback = callback,
                                  State = state
                              };

            Get(requestUri, parameters, options);
        }

        public void Get<TResponseType>(Uri requestUri, Dictionary<string, string> parameters, GetResponseCallback<TResponseType> callback, AjaxFailure failure, object state)
        {
            var options = new AjaxOptions<TResponseType>
            {
                Callback = callback,
                State = state,
                FailureCallback = failure
            };

            Get(requestUri, parameters, options);
        }

        public void Get<TResponseType>(Uri requestUri, Dictionary<string, string> parameters, AjaxOptions<TResponseType> options)
        {
            var uri = BuildUri(requestUri, parameters);
            // Each call gets its own WebClient, so the completion handler added in DoRequest is
            // attached once per client.
            var client = new WebClient();
            var request = new RequestState<TResponseType> { Request = client, Options = options };

            DoRequest(uri, request);
        }

        #region helper methods

        protected static Uri BuildUri(Uri requestUri, Dictionary<string, string> parameters)
        {
            return (parameters == null) ? requestUri : requestUri.AppendQueryValues(parameters);
        }

        protected static void DoRequest<TResponseType>(Uri uri, RequestState<TResponseType> stateObject)
        {
            if (stateObject.Request == null) { throw new ArgumentNullException("stateObject", "Must have a valid instance of WebClient"); }

            stateObject.Request.AllowReadStreamBuffering = true;
            stateObject.Request.OpenReadCompleted += Request_OpenReadCompleted<TResponseType>;

            // The RequestState travels as the async user state, and the completion handler casts
            // it back with the same type argument.
            stateObject.Request.OpenReadAsync(uri, stateObject);
        }

        #endregion

        #region event handlers

        static void Request_OpenReadCompleted<TResponseType>(object sender, OpenReadCompletedEventArgs e)
        {
            var state = (RequestState<TResponseType>)e.UserState;
            if (e.Error == null)
            {
                HandleSuccess(e, state);
                return;
            }

            HandleFailure(e, state);
        }

        protected static void HandleSuccess<TResponseType>(OpenReadCompletedEventArgs e, RequestState<TResponseType> state)
        {
            // A reply that is not valid JSON for TResponseType goes to the failure callback, as a
            // request error does.
            TResponseType data;
            // Deserializing reads the response stream and disposes it through the StreamReader in
            // JsonHelper.
            try { data = e.Result.FromJSON<TResponseType>(typeof(TResponseType)); }
            catch (Exception ex)
            {
                if (state.Options.FailureCallback != null) { state.Options.FailureCallback(ex, state.Options.State); }
                return;
            }
            // Callback must be set, because it is invoked without a null check; anything it throws
            // is outside the try and so never reaches the failure callback.
            state.Options.Callback(data, state.Options.State);
        }

        protected static void HandleFailure<TResponseType>(OpenReadCompletedEventArgs e, RequestState<TResponseType> state)
        {
            // With no failure callback the error is dropped and neither callback runs.
            if (state.Options.FailureCallback != null) { state.Options.FailureCallback(e.Error, state.Options.State); }
        }

        #endregion
    }
}
