/*
 * Logs a consignor in against the remote API in three calls: find the consignor's numeric id from
 * an assigned id and store, request a login challenge for that id, then answer the challenge to
 * get an auth token and account details. Each call builds its own HttpClient and request and
 * returns a ServiceResult; error text comes from the JSON body's reason.text field. The
 * ConsignorChallenge returned by CreateChallenge must have Password set by the caller before it is
 * passed to Authenticate, because the challenge answer is computed from it.
 */
using NorraLia.Domain;
using System;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Dynamic;
using System.Threading.Tasks;

namespace NorraLia.Service
{
    static class AuthService
    {
        /// <summary>
        /// Lets error bodies be parsed into an ExpandoObject so reason.text can be read through
        /// dynamic without a typed error class.
        /// </summary>
        private static ExpandoObjectConverter dynamicConverter = new ExpandoObjectConverter();
        /// <summary>
        /// Returns the consignor's numeric id on 200 OK. Both the assigned id and the store are
        /// escaped, so spaces or slashes in them stay inside one path segment or query value.
        /// </summary>
        public static async Task<ServiceResult<long>> FindConsignor(string assignedId, string store)
        {
            FindConsignorResponse response;
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage()
                    {
                        RequestUri = new Uri($"{ServiceConfig.BaseUrl}/api/find/" + Uri.EscapeDataString(assignedId) + "?store=" + Uri.EscapeDataString(store)),
                        Method = HttpMethod.Get,
                        Headers =
                        {
                            { "X-App-Guid", ServiceConfig.Guid },
                            { "X-App-Version", ServiceConfig.Version },
                        }
                    };

                    var result = await client.SendAsync(request);
                    var content = await result.Content.ReadAsStringAsync();
                    // The body is parsed before the status is checked. A body that is not a JSON
                    // object throws here, even on OK, and the catch below reports it as an
                    // unexpected error.
                    dynamic dynResponse = JsonConvert.DeserializeObject<ExpandoObject>(content, dynamicConverter);
                    switch(result.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            // A success body has the shape {"data": <number>}, which maps onto
                            // FindConsignorResponse.data.
                            response = JsonConvert.DeserializeObject<FindConsignorResponse>(await result.Content.ReadAsStringAsync());
                            return ServiceResult<long>.Create(response.data);

                        // These labels fall through to default, so every status other than OK
                        // reports reason.text from the body. A body without that field throws,
                        // which the catch turns into an unexpected error.
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.NotFound:
                        default:
                            return ServiceResult<long>.Failure(string.Format("Error: {0}", dynResponse.reason.text));
                    }

                }
            }
            catch (Exception e)
            {
                return ServiceResult<long>.Failure("Unexpected Error: " + e.Message);
            }
        }

        /// <summary>
        /// Only 201 Created counts as success. The body's time, challenge, consignorId and strategy
        /// fields fill the returned challenge, whose password is still unset.
        /// </summary>
        public static async Task<ServiceResult<ConsignorChallenge>> CreateChallenge(long consignorId)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    var request = new HttpRequestMessage()
                    {
                        RequestUri = new Uri($"{ServiceConfig.BaseUrl}/api/auth/{consignorId}"),
                        Method = HttpMethod.Get,
                        Headers =
                        {
                            { "X-App-Guid", ServiceConfig.Guid },
                            { "X-App-Version", ServiceConfig.Version },
                        }
                    };


                    var result = await client.SendAsync(request);
                    var content = await result.Content.ReadAsStringAsync();
                    dynamic dynResponse = JsonConvert.DeserializeObject<ExpandoObject>(content, dynamicConverter);

                    switch (result.StatusCode)
                    {
                        case HttpStatusCode.Created:
                            var createResponse = JsonConvert.DeserializeObject<ConsignorChallenge>(await result.Content.ReadAsStringAsync());
                            return ServiceResult<ConsignorChallenge>.Create(createResponse);
                        case HttpStatusCode.NotFound:
                        default:
                            // Unlike FindConsignor, the reason text is returned with no "Error:"
                            // prefix.
                            return ServiceResult<ConsignorChallenge>.Failure(dynResponse.reason.text);

                    }


                }
            }
            catch (Exception e)
            {
                return ServiceResult<ConsignorChallenge>.Failure("An unexpected error occured: " + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other two calls, this one sends no X-App headers. It builds the request
        /// outside the try, so exceptions thrown while building it reach the caller.
        /// </summary>
        public static async Task<ServiceResult<ConsignorAccount>> Authenticate(
            ConsignorChallenge consignorChallenge
        )
        {
            using (var client = new HttpClient())
            {
                // The Password getter returns null unless strategy is "server", so the plain
                // password goes into the body only for the server strategy.
                var authRequest = new AuthenticateRequest()
                {
                    hash = consignorChallenge.ChallengeResult,
                    p = consignorChallenge.Password
                };
                var body = JsonConvert.SerializeObject(authRequest);

                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri($"{ServiceConfig.BaseUrl}/api/auth/" + consignorChallenge.consignorId + "/challenge"),
                    Method = HttpMethod.Post,
                    Content = new StringContent(body, Encoding.UTF8, "application/json"),
                };

                try
                {
                    var result = await client.SendAsync(request);
                    switch (result.StatusCode)
                    {
                        case HttpStatusCode.OK:
                            var responseBody = await result.Content.ReadAsStringAsync();
                            var response = JsonConvert.DeserializeObject<AuthResponse>(responseBody);

                            // Copies the nested consignor fields and the auth token out of the
                            // {"data": {"auth", "consignor"}} response.
                            ConsignorAccount account = new ConsignorAccount();
                            account.AssignedId = response.data.consignor.AssignedId;
                            account.Store = response.data.consignor.LocationName;
                            account.Auth = response.data.auth;

                            return ServiceResult<ConsignorAccount>.Create(account);

                        // Only these two statuses are expected to carry a reason.text body.
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.Unauthorized:
                            var content = await result.Content.ReadAsStringAsync();
                            dynamic dynResponse = JsonConvert.DeserializeObject<ExpandoObject>(content, dynamicConverter);
                            return ServiceResult<ConsignorAccount>.Failure(string.Format("Error: {0}", dynResponse.reason.text));
                        // Any other status reports only the status code name, without reading the
                        // body.
                        default:
                            return ServiceResult<ConsignorAccount>.Failure(string.Format("Unexpected Error: {0}", result.StatusCode));
                    }
                }
                catch (Exception)
                {
                    // The exception's message is dropped, so every transport or parsing failure
                    // gives the same text.
                    return ServiceResult<ConsignorAccount>.Failure("Unexpected Service Error");
                }
            }
        }


        private class FindConsignorResponse
        {
            public long data;
        }

        public class ConsignorChallenge
        {
            public string time;
            public string challenge;
            public string consignorId;
            public string strategy;

            private string password;
            public string Password
            {
                get
                {
                    // With any other strategy, or none, Password reads as null, while
                    // HashedPassword still uses the stored value.
                    return strategy == "server" ? password : null;
                }
                set
                {
                    this.password = value;
                }
            }

            private string hashedPassword;
            /// <summary>
            /// With no strategy, returns the Base64 SHA-1 of the UTF-8 password, which throws if
            /// Password was never set. Any non-null strategy yields the literal "server", so the
            /// real password does not enter the digest.
            /// </summary>
            private string HashedPassword
            {
                get
                {
                    if (hashedPassword != null) return hashedPassword;
                    else if (strategy == null)
                    {
                        // this is just a SHA1 hash of the password/apikey and base64 encoded
                        using (var sha1 = SHA1.Create())
                        {
                            var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(password));
                            return Convert.ToBase64String(hash);
                        }
                    }
                    else
                    {
                        return "server";
                    }
                }
            }

            /// <summary>
            /// The fields are concatenated in this order: time, consignorId, challenge, hashed
            /// password. They are then hashed with SHA-256 and Base64-encoded. For example, time
            /// "t", consignorId "42", challenge "c" and strategy "server" hash the string
            /// "t42cserver". The 32-byte digest always gives a 44-character string.
            /// </summary>
            public string ChallengeResult
            {
                get
                {
                    var hashString = time + consignorId + challenge + HashedPassword;
                    using (var sha = SHA256.Create())
                    {
                        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(hashString));
                        return Convert.ToBase64String(hash);
                    }
                }
            }

        }
        /// <summary>
        /// Serialized as the POST body {"hash": ..., "p": ...}. p is written as null when the
        /// password is withheld.
        /// </summary>
        public class AuthenticateRequest
        {
            public string hash;
            public string p;
        }
        /// <summary>
        /// Mirrors the success body of the challenge-answer call. The result field is read nowhere
        /// in this class.
        /// </summary>
        public class AuthResponse
        {
            public string result;
            public AuthResponseData data;

            public class AuthResponseData
            {
                public string auth;
                public ConsignorData consignor;
            }

            public class ConsignorData
            {
                public string AssignedId;
                public string LocationName;
            }
        }
    }
}
