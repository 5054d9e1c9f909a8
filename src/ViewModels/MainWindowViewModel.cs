using CommunityToolkit.Mvvm.ComponentModel;

namespace SolvaDex.ViewModels;

public partial class MainWindowViewModel : ViewModelBase
{
    private const string Backend = "http://127.0.0.1:28765";

    [ObservableProperty] private IReadOnlyList<HostRowViewModel> _hosts = [];
    [ObservableProperty] private IReadOnlyList<LogRowViewModel> _logs = [];
    [ObservableProperty] private IReadOnlyList<UserRowViewModel> _users = [];
    [ObservableProperty] private string _status = "";
    private bool _open;

    /// Reads the backend's status, hosts, logs and users and rebuilds the three lists; the status
    /// line gets the first refusal, else the given message.
    public async Task RefreshAsync(string? message = null)
    {
        try
        {
            var device = await ApiClient.RequestAsync<DeviceStatus>(Backend + "/api/status");
            var hosts = await ApiClient.RequestAsync<HostsResp>(Backend + "/api/hosts");
            var logs = await ApiClient.RequestAsync<LogsResp>(Backend + "/api/logs");
            var users = await ApiClient.RequestAsync<UsersResp>(Backend + "/api/users");
            Hosts = (hosts.Hosts ?? []).Select(h => new HostRowViewModel(h, device, this)).ToList();
            Logs = (logs.Logs ?? []).Select(l => new LogRowViewModel(l)).ToList();
            Users = (users.Users ?? []).Select(u => new UserRowViewModel(u, this)).ToList();
            Status = (!hosts.Success ? hosts.Error : !logs.Success ? logs.Error : !users.Success ? users.Error : message) ?? "";
        }
        catch (ApiException e)
        {
            (Hosts, Logs, Users) = ([], [], []);
            Status = e.Message;
        }
    }

    /// Sends one action to the backend, then refreshes with its message or refusal.
    public async Task ActAsync(string method, string path, Dictionary<string, object?>? body = null)
    {
        try
        {
            var reply = await ApiClient.RequestAsync<Simple>(Backend + path, method, body);
            await RefreshAsync(reply.Success ? reply.Message : reply.Error);
        }
        catch (ApiException e) { Status = e.Message; }
    }

    /// Refreshes, then while the window is open asks the backend about once a second for a pending
    /// PIN prompt, has askPin answer it (null counts as cancelled), sends the answer and refreshes.
    public async Task RunAsync(Func<PendingPrompt, Task<PinResult?>> askPin)
    {
        _open = true;
        await RefreshAsync();
        while (_open)
        {
            await Task.Delay(1000);
            if (!_open) return;
            try
            {
                var prompt = await ApiClient.RequestAsync<PendingPrompt>(Backend + "/api/pending");
                if (!prompt.Pending) continue;
                var answer = await askPin(prompt) ?? new PinResult { Cancelled = true };
                await ActAsync("POST", $"/api/pending/{prompt.Id}", new() { ["pin"] = answer.Pin, ["cancelled"] = answer.Cancelled });
            }
            catch (ApiException e) { Status = e.Message; }
        }
    }

    public void Stop() => _open = false;
}
