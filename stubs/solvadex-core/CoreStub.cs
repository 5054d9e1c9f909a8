// Stand-in for the bundled backend that the native library solvadex-core runs, and for the USB
// token it drives; neither can be had here. It serves shared/backend-api.md on
// http://127.0.0.1:28765/ from data.json (or the file named by SOLVADEX_CORE_DATA), read once and
// changed in memory. The token's signature is an HMAC-SHA256 keyed with its certificate serial.
// It is no licence server: it reports licensed false and answers no licence call.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SolvaDex.Stubs;

public static class CoreStub
{
    public static void Main()
    {
        using var server = Start();
        Thread.Sleep(Timeout.Infinite);
    }

    /// Starts serving in the background; disposing the result stops it.
    public static IDisposable Start(string? dataPath = null)
    {
        var path = dataPath ?? Environment.GetEnvironmentVariable("SOLVADEX_CORE_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data.json");
        var backend = new Backend(JsonNode.Parse(File.ReadAllText(path))!.AsObject());
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:28765/");
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => backend.Serve(context));
            }
        });
        return listener;
    }
}

internal class Backend(JsonObject data)
{
    private record Prompt(JsonObject Info, JsonObject Request, DateTime Started, TaskCompletionSource<JsonObject> Reply);

    private readonly JsonObject _token = data["token"]!.AsObject();
    private readonly JsonArray _users = data["users"]!.AsArray(), _hosts = data["hosts"]!.AsArray(), _logs = data["logs"]!.AsArray();
    private readonly List<Prompt> _prompts = new();
    private string _signMode = "local";
    private string? _remoteHost;
    private int _promptCount;
    private static readonly JsonSerializerOptions Readable = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public async Task Serve(HttpListenerContext c)
    {
        JsonObject reply;
        try
        {
            var body = c.Request.HasEntityBody ? JsonNode.Parse(c.Request.InputStream)?.AsObject() : null;
            var route = (c.Request.HttpMethod, c.Request.Url!.AbsolutePath.Trim('/').Split('/'));
            if (route is ("POST", ["api", "sign"])) reply = await Sign(body!);
            else lock (this) reply = Route(route, body);
        }
        catch (Exception e) { c.Response.StatusCode = 500; reply = Fail(e.Message); }
        var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(Readable));
        c.Response.ContentType = "application/json; charset=utf-8";
        await c.Response.OutputStream.WriteAsync(bytes);
        c.Response.Close();
    }

    private static JsonObject Ok(string? message = null) => new() { ["success"] = true, ["message"] = message };
    private static JsonObject Fail(string error) => new() { ["success"] = false, ["error"] = error };
    private static string? Str(JsonNode? node, string key) => node?[key]?.ToString();

    private JsonObject Route((string, string[]) route, JsonObject? body) => route switch
    {
        ("GET", ["api", "status"]) => Status(),
        ("GET", ["api", "hosts"]) => new() { ["success"] = true, ["hosts"] = _hosts.DeepClone() },
        ("POST", ["api", "hosts", "select"]) => Select(Str(body, "id")),
        ("GET", ["api", "logs"]) => new()
        {
            ["success"] = true, ["logs"] = new JsonArray(_logs.Take(20).Select(l => l!.DeepClone()).ToArray()),
            ["page"] = 1, ["pages"] = Math.Max(1, (_logs.Count + 19) / 20), ["total"] = _logs.Count
        },
        ("GET", ["api", "users"]) => new() { ["success"] = true, ["users"] = _users.DeepClone() },
        ("POST", ["api", "users", var id, "active"]) => ChangeUser(id, u => u["isActive"] = (bool)body!["isActive"]!, "Đã cập nhật trạng thái"),
        ("POST", ["api", "users", var id, "role"]) => ChangeUser(id, u => u["role"] = Str(body, "role"), "Đã đổi vai trò"),
        ("DELETE", ["api", "users", var id]) => ChangeUser(id, u => _users.Remove(u), "Đã xóa người dùng"),
        ("GET", ["api", "pending"]) => _prompts.FirstOrDefault()?.Info.DeepClone().AsObject() ?? new() { ["pending"] = false },
        ("POST", ["api", "pending", var id]) => _prompts.FirstOrDefault(p => Str(p.Info, "id") == id) is { } prompt
            ? Answer(prompt, body!) : Fail("Không có yêu cầu ký này hoặc đã trả lời"),
        _ => Fail("Không có lệnh này"),
    };

    private JsonObject Status()
    {
        var status = _token.DeepClone().AsObject();
        status["licensed"] = false;
        status["signMode"] = _signMode;
        status["remoteHost"] = _remoteHost;
        return status;
    }

    private JsonObject Select(string? id)
    {
        var host = _hosts.FirstOrDefault(h => Str(h, "id") == id);
        if (host == null) return Fail("Không tìm thấy máy chủ ký " + id);
        if (host["isOnline"]?.GetValue<bool>() != true) return Fail("Máy chủ ký đang ngoại tuyến: " + Str(host, "name"));
        (_signMode, _remoteHost) = ("online", id);
        return Ok("Đã chọn máy chủ ký " + Str(host, "name"));
    }

    private JsonObject ChangeUser(string id, Action<JsonObject> change, string message)
    {
        var user = _users.FirstOrDefault(u => Str(u, "id") == id);
        if (user == null) return Fail("Không tìm thấy người dùng " + id);
        change(user.AsObject());
        return Ok(message);
    }

    private async Task<JsonObject> Sign(JsonObject request)
    {
        var prompt = new Prompt(new JsonObject(), request, DateTime.Now, new(TaskCreationOptions.RunContinuationsAsynchronously));
        lock (this)
        {
            prompt.Info["pending"] = true;
            prompt.Info["id"] = (++_promptCount).ToString();
            foreach (var key in new[] { "company", "taxCode", "invoiceId", "domain" }) prompt.Info[key] = Str(request, key);
            prompt.Info["signMode"] = _signMode;
            _prompts.Add(prompt);
        }
        if (await Task.WhenAny(prompt.Reply.Task, Task.Delay(TimeSpan.FromSeconds(120))) != prompt.Reply.Task)
            lock (this) if (_prompts.Contains(prompt)) Answer(prompt, null);
        return await prompt.Reply.Task;
    }

    /// Ends a prompt with the app's PinResult (null: no answer in time), logs it and replies to /api/sign.
    private JsonObject Answer(Prompt prompt, JsonObject? answer)
    {
        _prompts.Remove(prompt);
        var cancelled = answer?["cancelled"]?.GetValue<bool>() == true;
        var error = answer == null ? "Hết thời gian chờ nhập PIN" : cancelled ? "Người dùng hủy" : Str(answer, "pin") != Str(data, "pin") ? "Sai mã PIN" : null;
        var bytes = Encoding.UTF8.GetBytes(Str(prompt.Request, "data") ?? "");
        var invoice = Str(prompt.Request, "invoiceId");
        _logs.Insert(0, new JsonObject
        {
            ["id"] = _logs.Select(l => (int?)l?["id"] ?? 0).DefaultIfEmpty(0).Max() + 1,
            ["status"] = error == null ? "success" : cancelled ? "cancelled" : "failed",
            ["operation"] = string.IsNullOrEmpty(invoice) ? "Ký số" : invoice,
            ["signedAt"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            ["hashHex"] = error == null ? Convert.ToHexStringLower(SHA256.HashData(bytes)) : null,
            ["durationMs"] = (int)(DateTime.Now - prompt.Started).TotalMilliseconds,
            ["errorMsg"] = error,
        });
        var signature = HMACSHA256.HashData(Encoding.UTF8.GetBytes(Str(_token, "certSerial") ?? ""), bytes);
        prompt.Reply.SetResult(error != null ? Fail(error)
            : new() { ["success"] = true, ["fileName"] = invoice + ".sig", ["signedData"] = Convert.ToBase64String(signature), ["message"] = "Ký số thành công" });
        return Ok("Đã nhận");
    }
}
