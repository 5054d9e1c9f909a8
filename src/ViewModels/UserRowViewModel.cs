/*
 * Presents one admin user as a row: a display name, an initial, an avatar colour, a details line
 * and an active state. Role, lock and delete actions go to the owning main view model's ActAsync.
 * The role picker starts at the stored role, and its generated change hook sends the request.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SolvaDex.ViewModels;

/// A user, as the row in MainWindow.axaml shows it.
public partial class UserRowViewModel(AdminUser user, MainWindowViewModel owner) : ViewModelBase
{
    private static readonly IBrush[] Avatars = new[] { "#2E7BF6", "#6366F1", "#0E9F6E", "#D97706", "#DB2777", "#0891B2" }.Select(c => Brush.Parse(c)).ToArray();

    public string Name => string.IsNullOrEmpty(user.FullName) ? user.Username : user.FullName;
    /// <summary>
    /// Gives the first character in upper case, or an empty string when Name is empty.
    /// </summary>
    public string Initial => Name[..Math.Min(1, Name.Length)].ToUpperInvariant();
    /// <summary>
    /// Picks a colour from the sum of the username's character codes modulo six, so a given
    /// username always gets the same colour. For example, "ab" gives 97+98=195, and 195 % 6 = 3,
    /// the fourth colour.
    /// </summary>
    public IBrush AvatarBg => Avatars[user.Username.Sum(c => c) % Avatars.Length];
    public string Sub => Join(user.Username, user.Company, string.IsNullOrEmpty(user.TaxCode) ? null : "MST " + user.TaxCode);
    public string ActiveText => user.IsActive switch { true => "Hoạt động", false => "Đã khóa", null => "Không rõ" };
    public IBrush ActiveBrush => user.IsActive switch { true => Green, false => Red, null => Grey };
    public string[] Roles { get; } = ["admin", "user"];
    /// <summary>
    /// An unknown (null) state shows the unlock text, the same as a locked user.
    /// </summary>
    public string ToggleText => user.IsActive == true ? "Khóa" : "Mở khóa";

    [ObservableProperty]
    private string? _roleSelection = user.Role;

    // Only a choice that differs from the stored role is sent: a row being taken down may clear it.
    partial void OnRoleSelectionChanged(string? value)
    {
        if (value != null && value != user.Role)
            _ = owner.ActAsync("POST", $"/api/users/{user.Id}/role", new() { ["role"] = value });
    }

    [RelayCommand]
    private Task Toggle() => owner.ActAsync("POST", $"/api/users/{user.Id}/active", new() { ["isActive"] = user.IsActive != true });

    [RelayCommand]
    private Task Delete() => owner.ActAsync("DELETE", $"/api/users/{user.Id}");
}
