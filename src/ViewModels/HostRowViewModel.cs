/*
 * Turns one remote signing host and the current device status into the texts, brushes and button
 * state of its row, and sends a host choice through the owning main view model.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;

namespace SolvaDex.ViewModels;

/// A remote signing host, as MainWindow.BuildCertificateRow shows it.
public partial class HostRowViewModel(RemoteHost host, DeviceStatus status, MainWindowViewModel owner) : ViewModelBase
{
    public string Title => string.IsNullOrEmpty(host.Name) ? host.Id : host.Name;
    public string Subtitle => Join(host.CertSubject, host.CertSerial, host.CertExpiry, host.IpAddress);
    public string StatusText => host.IsOnline switch { true => "Trực tuyến", false => "Ngoại tuyến", null => "Không rõ" };
    public IBrush StatusBrush => host.IsOnline == true ? Green : Grey;
    public IBrush IconBg => StatusBrush;
    /// <summary>
    /// The host counts as in use only when the device signs online and names this host's id.
    /// Otherwise the Select button shows, offline hosts included.
    /// </summary>
    public bool ShowUsing => status.SignMode == "online" && status.RemoteHost == host.Id;
    public bool ShowSelectButton => !ShowUsing;

    [RelayCommand]
    private Task Select() => owner.ActAsync("POST", "/api/hosts/select", new() { ["id"] = host.Id });
}
