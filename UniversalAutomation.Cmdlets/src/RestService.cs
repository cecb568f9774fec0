/*
 * Turns each cmdlet request into a blocking HTTP call against the server's REST API. Every route
 * starts with api/v1, and most overloads then use the C# type name as the controller segment. For
 * example, Get<Job>(5) requests {url}/api/v1/Job/5. Each call is run to completion inside
 * AsyncContext.Run, so a cmdlet thread waits for the response. Before it is sent, each request
 * passes through MaybeWithOAuthBearerToken, which picks the authorization header. JSON responses
 * are deserialized into the requested type.
 */
using System;
using System.Collections.Generic;
using Flurl;
using Flurl.Http;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using UniversalAutomation.ViewModels;
using Nito.AsyncEx;

namespace UniversalAutomation
{
    /// <summary>
    /// Holds one base URL and one token, and builds a fresh Flurl request for every call, so no
    /// per-request state is kept between calls.
    /// </summary>
    public class RestService
    {
            /// <summary>
            /// Base server address. Each route is appended to it as path segments.
            /// </summary>
            private readonly string _url;
            /// <summary>
            /// When null or empty, requests carry the UA header instead of a bearer token.
            /// </summary>
            private readonly string _appToken;

            public RestService(string url, string appToken)
            {
                _url = url;
                _appToken = appToken;
            }

            /// <summary>
            /// Sends the whole item as JSON to api/v1/{TypeName} and returns the server's JSON
            /// reply as the same type.
            /// </summary>
            public T Post<T>(T item)
            {
                return AsyncContext.Run(() =>
                    _url
                            .AppendPathSegments("api","v1",typeof(T).Name)
                            .MaybeWithOAuthBearerToken(_appToken)
                            .PostJsonAsync(item).ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Posts to script/{scriptId}/tag/{tagId} with the script as the body. The reply is not
            /// read.
            /// </summary>
            public void Post(Script script, Tag tag)
            {
                AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", "script", script.Id, "tag", tag.Id)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .PostJsonAsync(script)
                );
            }

            /// <summary>
            /// Uses the same script/{id}/tag/{id} route as the tag Post, but with the DELETE verb.
            /// </summary>
            public void Delete(Script script, Tag tag)
            {
                AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", "script", script.Id, "tag", tag.Id)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .DeleteAsync()
                );
            }

            /// <summary>
            /// Sends DELETE to api/v1/alive. StopServerCommand uses this for a non-forced stop of
            /// the running instance.
            /// </summary>
            public void StopServer()
            {
                AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", "alive")
                        .MaybeWithOAuthBearerToken(_appToken)
                        .DeleteAsync()
                );
            }
            /// <summary>
            /// The IModel constraint supplies the Id. The route is api/v1/{TypeName}/{Id}, for
            /// example DELETE api/v1/Job/7.
            /// </summary>
            public void Delete<T>(T item) where T : IModel
            {
                AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", typeof(T).Name, item.Id.ToString())
                        .MaybeWithOAuthBearerToken(_appToken)
                        .DeleteAsync()
                );
            }

            /// <summary>
            /// The id is not placed in the path. The server receives the whole object as the body
            /// at api/v1/{TypeName}, so the object's own Id field identifies the record.
            /// </summary>
            public T Put<T>(T item) 
            {
                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", typeof(T).Name)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .PutJsonAsync(item).ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Uses an explicit controller segment instead of the type name. The route parameters
            /// follow it in order: ("job", body, "5", "run") gives api/v1/job/5/run.
            /// </summary>
            public T Post<T>(string controller, object body, params string[] routeParameters)
            {
                var route = new[] { "api", "v1", controller }
                    .Concat(routeParameters).ToArray();

                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(route)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .PostJsonAsync(body).ReceiveJson<T>()
                );
            }

            /// <summary>
            /// With a single long argument, C# picks this overload over the params version below,
            /// because a normal-form match beats an expanded one.
            /// </summary>
            public T Get<T>(long id)
            {
                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", typeof(T).Name, id)
                         .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// With a single string argument, this overload wins over Get&lt;T&gt;(params
            /// string[]), giving api/v1/{TypeName}/{name}.
            /// </summary>
            public T Get<T>(string name)
            {
                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", typeof(T).Name, name)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Extra segments go after the id: Get&lt;Job&gt;(3, "output") gives
            /// api/v1/Job/3/output.
            /// </summary>
            public T Get<T>(long id, params string[] additionalRouteParams)
            {
                var route = new[] { "api", "v1", typeof(T).Name, id.ToString() }
                    .Concat(additionalRouteParams).ToArray();

                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(route)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Called with no arguments, Get&lt;T&gt;() is chosen instead, so this overload only
            /// runs when at least one segment or an explicit array is passed.
            /// </summary>
            public T Get<T>(params string[] routeParams)
            {
                var route = new[] { "api", "v1", typeof(T).Name }
                    .Concat(routeParams).ToArray();

                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(route)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Chosen for calls such as Get&lt;Identity&gt;(Id, "identity"). Both params overloads
            /// match in expanded form, and this one declares more parameters. The route is
            /// api/v1/identity/{Id}.
            /// </summary>
            public T Get<T>(long id, string controller, params string[] additionalRouteParams)
            {
                var route = new[] { "api", "v1", controller, id.ToString() }
                    .Concat(additionalRouteParams).ToArray();

            return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(route)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Segment order is controller, then name: api/v1/{controller}/{name}.
            /// </summary>
            public T Get<T>(string name, string controller)
            {
                var route = new[] { "api", "v1", controller, name.ToString() };

                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(route)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Builds api/v1/{controller}/{id}/{stringtype}/{name}. Note that stringtype comes
            /// before name in the path, although it follows it in the argument list.
            /// </summary>
            public T Get<T>(long id, string name, string stringtype, string controller)
            {
                var route = new[] { "api", "v1", controller, id.ToString(), stringtype, name.ToString() };

                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(route)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

            /// <summary>
            /// Expects a JSON array from api/v1/{TypeName} and returns it as a sequence.
            /// </summary>
            public IEnumerable<T> Get<T>()
            {
                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", typeof(T).Name)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<IEnumerable<T>>()
                );
            }
            /// <summary>
            /// The route is split on '/', so "job/search" becomes the two segments job and search.
            /// The view model's query parameters are then appended, for example for paging.
            /// </summary>
            public T Get<T>(string route, T viewModel) where T : IPagedViewModel
            {
                var segments = new[]
                {
                    "api",
                    "v1",
                }
                .Concat(route.Split('/'))
                .ToArray();

                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments(segments)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .SetQueryParams(viewModel.ToQueryParameters())
                        .GetAsync().ReceiveJson<T>()
                ); ;
            }

            /// <summary>
            /// Same URL as the list Get&lt;T&gt;(), but the reply is deserialized as a single
            /// object.
            /// </summary>
            public T GetSingle<T>()
            {
                return AsyncContext.Run(() =>
                    _url
                        .AppendPathSegments("api", "v1", typeof(T).Name)
                        .MaybeWithOAuthBearerToken(_appToken)
                        .GetAsync().ReceiveJson<T>()
                );
            }

    }

    public static class FlurlRequestExtensions
    {
        /// <summary>
        /// Returns an IFlurlRequest, so RestService can keep chaining the verb and JSON calls
        /// whichever branch runs.
        /// </summary>
        public static IFlurlRequest MaybeWithOAuthBearerToken(this Url flurlUrl, string appToken)
        {
            // A null token and an empty token both take this branch.
            if (String.IsNullOrEmpty(appToken))
            {
                return flurlUrl.WithHeader("UA", "UA");
            }
            else
            {
                return flurlUrl.WithOAuthBearerToken(appToken);
            }
        }
    }


}
