/*
 * Sends one HTTP request and turns the JSON reply into a typed result, mapping every failure to
 * ApiException. RequestAsync optionally adds a bearer header and a JSON body, then sends through
 * one shared HttpClient under a per-call timeout. Auth statuses are rejected before the body is
 * read, and any other body is deserialized into T.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace SolvaDex
{
    public class ApiException : Exception
    {
        public bool Unauthorized { get; }
        public ApiException(string msg, bool unauthorized = false) : base(msg) { Unauthorized = unauthorized; }
    }

    public static class ApiClient
    {
        /// <summary>
        /// The client-wide 60-second timeout also applies, so a timeoutSec above 60 is cut short at
        /// 60.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler()) { Timeout = TimeSpan.FromSeconds(60) };
        private static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public static async Task<T> RequestAsync<T>(string url, string method = "GET",
            Dictionary<string, object?>? json = null, string? bearer = null, int timeoutSec = 12)
        {
            using var req = new HttpRequestMessage(new HttpMethod(method), url);
            if (!string.IsNullOrEmpty(bearer)) req.Headers.TryAddWithoutValidation("Authorization", "Bearer " + bearer);
            if (json != null)
            {
                var body = JsonSerializer.Serialize(json);
                req.Content = new StringContent(body, Encoding.UTF8, "application/json");
            }
            // After timeoutSec seconds this token cancels SendAsync, which surfaces as
            // TaskCanceledException and gets the timeout message.
            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSec));
            HttpResponseMessage res;
            try { res = await Http.SendAsync(req, cts.Token); }
            catch (Exception e) { throw new ApiException(e is TaskCanceledException ? "Hết thời gian chờ máy chủ" : e.Message); }

            // Only 401 and 403 set Unauthorized; other error statuses fall through and their
            // bodies are parsed as T.
            if (res.StatusCode == HttpStatusCode.Unauthorized || res.StatusCode == HttpStatusCode.Forbidden)
                throw new ApiException("unauthorized", true);

            var text = await res.Content.ReadAsStringAsync();
            try
            {
                var data = JsonSerializer.Deserialize<T>(text, JsonOpts);
                // A body of literal null yields null here.
                if (data == null) throw new ApiException("Phản hồi rỗng từ máy chủ");
                return data;
            }
            catch (JsonException) { throw new ApiException("Phản hồi máy chủ không hợp lệ"); }
        }
    }
}
