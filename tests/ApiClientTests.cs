/*
 * Tests ApiClient.RequestAsync against a one-shot HttpListener on a free loopback port. The first
 * test checks that the method, bearer token and JSON body arrive and that the reply is parsed. The
 * second checks that 401 and 403 mark the exception as unauthorized. The third checks that an
 * empty, non-JSON or late reply raises its own message and is not treated as unauthorized.
 */
using System.Net;
using System.Net.Sockets;

namespace SolvaDex.Tests;

public class ApiClientTests
{
    /// Answers one request on a free loopback port with what the handler writes.
    private static string ServeOnce(Func<HttpListenerContext, Task> handler)
    {
        // Binding to port 0 lets the system choose a free port. The probe is stopped at once so
        // that HttpListener can take the port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        _ = Task.Run(async () =>
        {
            var context = await listener.GetContextAsync();
            // An HttpListenerException raised while answering is ignored, for example when writing
            // after the client has stopped waiting. The listener is closed after its single
            // request either way.
            try { await handler(context); context.Response.Close(); } catch (HttpListenerException) { }
            listener.Close();
        });
        return url;
    }

    private static Func<HttpListenerContext, Task> Reply(string body, int status = 200, int delayMs = 0) => async c =>
    {
        // A zero delay completes at once, so only the timeout case waits.
        await Task.Delay(delayMs);
        c.Response.StatusCode = status;
        var bytes = System.Text.Encoding.UTF8.GetBytes(body);
        await c.Response.OutputStream.WriteAsync(bytes);
    };

    [Fact]
    public async Task Sends_bearer_and_json_body_and_parses_the_reply()
    {
        var url = ServeOnce(async c =>
        {
            var body = await new StreamReader(c.Request.InputStream).ReadToEndAsync();
            // The echo is serialized as a JSON string so it can sit directly as the message value
            // in the reply.
            var echo = System.Text.Json.JsonSerializer.Serialize(c.Request.HttpMethod + " " + c.Request.Headers["Authorization"] + " " + body);
            await Reply("{\"success\":true,\"message\":" + echo + "}")(c);
        });
        var reply = await ApiClient.RequestAsync<Simple>(url, "POST", new() { ["id"] = "h1" }, "tok");
        Assert.True(reply.Success);
        Assert.Equal("POST Bearer tok {\"id\":\"h1\"}", reply.Message);
    }

    [Theory]
    [InlineData(401)]
    [InlineData(403)]
    public async Task Refused_token_is_unauthorized(int status)
    {
        var url = ServeOnce(Reply("{}", status));
        var e = await Assert.ThrowsAsync<ApiException>(() => ApiClient.RequestAsync<Simple>(url));
        Assert.True(e.Unauthorized);
    }

    [Theory]
    [InlineData("null", 0, "Phản hồi rỗng từ máy chủ")]
    [InlineData("<html>", 0, "Phản hồi máy chủ không hợp lệ")]
    [InlineData("{}", 2500, "Hết thời gian chờ máy chủ")]
    public async Task Bad_or_late_reply_raises_its_message(string body, int delayMs, string message)
    {
        var url = ServeOnce(Reply(body, 200, delayMs));
        // A one-second timeout against the 2500 ms delay is what makes the third case time out.
        var e = await Assert.ThrowsAsync<ApiException>(() => ApiClient.RequestAsync<Simple>(url, timeoutSec: 1));
        Assert.Equal(message, e.Message);
        Assert.False(e.Unauthorized);
    }
}
