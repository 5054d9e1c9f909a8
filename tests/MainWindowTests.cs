/*
 * Headless UI tests that open the main window against the core stub and read what its lists show.
 * The helpers run pending dispatcher jobs, lay out the window, and collect the visible TextBlock
 * texts of each realized row. Click sends a mouse down and up at a button's centre. The tests act
 * through rows and then poll until the result shows, because requests complete asynchronously.
 * Each test starts its own stub from data.json, so changes made by one test do not carry into the
 * next.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using SolvaDex.Stubs;
using SolvaDex.ViewModels;

namespace SolvaDex.Tests;

public class MainWindowTests
{
    internal static async Task Until(Func<bool> done)
    {
        // Polls up to 400 times at 25 ms, about ten seconds, then asserts, so a condition that is
        // never met fails the test instead of hanging it.
        for (var i = 0; i < 400 && !done(); i++) await Task.Delay(25);
        Assert.True(done());
    }

    internal static async Task<MainWindow> Open()
    {
        var window = new MainWindow { DataContext = new MainWindowViewModel() };
        window.Show();
        // Returns only once the user list has rows, so later reads see loaded data.
        await Until(() => Rows(window, "UsersList").Length > 0);
        return window;
    }

    internal static Control[] Rows(Window window, string list)
    {
        // Running dispatcher jobs and layout first lets the ItemsControl realize containers for
        // items that were just bound.
        Dispatcher.UIThread.RunJobs();
        window.UpdateLayout();
        return window.FindControl<ItemsControl>(list)!.GetRealizedContainers().ToArray();
    }

    internal static string[] Texts(Visual part) =>
        part.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text ?? "").ToArray();

    /// <summary>
    /// Single throws if no row, or more than one row, shows that text.
    /// </summary>
    internal static Control Row(Window window, string list, string text) => Rows(window, list).Single(r => Texts(r).Contains(text));

    private static string Status(Window window) => ((MainWindowViewModel)window.DataContext!).Status;

    private static void Click(Window window, Control row, string content)
    {
        var button = row.GetVisualDescendants().OfType<Button>().Single(b => b.IsEffectivelyVisible && b.Content as string == content);
        // Maps the button's centre to window coordinates, which the headless MouseDown and MouseUp
        // take.
        var centre = button.TranslatePoint(new Point(button.Bounds.Width / 2, button.Bounds.Height / 2), window)!.Value;
        window.MouseDown(centre, MouseButton.Left);
        window.MouseUp(centre, MouseButton.Left);
    }

    [AvaloniaFact]
    public async Task Lists_show_the_backends_hosts_logs_and_users()
    {
        using var backend = CoreStub.Start();
        var window = await Open();

        Assert.Equal(3, Rows(window, "HostsList").Length);
        // The expected texts follow the row's visual-tree order, with the lock glyph filtered out.
        Assert.Equal(["Máy ký Hà Nội", "CN=CÔNG TY CP BÌNH MINH · 5403112233445566 · 2027-03-31 · 127.0.0.1", "Trực tuyến", "Chọn"],
            Texts(Row(window, "HostsList", "Máy ký Hà Nội")).Where(t => t != "🔒"));
        Assert.Contains("Ngoại tuyến", Texts(Row(window, "HostsList", "Máy ký Đà Nẵng")));

        // A failed log shows its error and no hash; a successful one shows its hash and no error.
        Assert.Equal(["HD-0041", "Thất bại", "2026-12-12 10:05:12", "5230 ms", "Sai mã PIN"], Texts(Row(window, "LogsList", "HD-0041")));
        Assert.Equal(["HD-0040", "Thành công", "2026-12-12 09:58:40", "8d3c2f1e0a9b8c7d6e5f4a3b2c1d0e9f8a7b6c5d4e3f2a1b0c9d8e7f6a5b4c3d", "1840 ms"],
            Texts(Row(window, "LogsList", "HD-0040")));

        Assert.Equal(4, Rows(window, "UsersList").Length);
        Assert.Equal(["N", "Nguyễn Văn Quản", "admin · Công ty TNHH An Phát · MST 0312345678", "Hoạt động", "admin", "Khóa", "🗑"],
            Texts(Row(window, "UsersList", "Nguyễn Văn Quản")));
        Assert.Equal(["L", "Lê Minh Tâm", "thuquy · Công ty CP Bình Minh · MST 0109876543", "Đã khóa", "user", "Mở khóa", "🗑"],
            Texts(Row(window, "UsersList", "Lê Minh Tâm")));
        // This user has no full name, so the username is shown, and with no tax code the details
        // line has no MST part.
        Assert.Equal(["K", "kiemtoan", "kiemtoan · Công ty CP Bình Minh", "Hoạt động", "user", "Khóa", "🗑"],
            Texts(Row(window, "UsersList", "kiemtoan")));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Select_lock_role_and_delete_show_after_the_reply()
    {
        using var backend = CoreStub.Start();
        var window = await Open();

        Click(window, Row(window, "HostsList", "Máy ký TP.HCM"), "Chọn");
        // Once the reply arrives, the chosen host shows as in use and its Select button hides.
        await Until(() => Texts(Row(window, "HostsList", "Máy ký TP.HCM")).Contains("✓ Đang dùng"));
        Assert.DoesNotContain("Chọn", Texts(Row(window, "HostsList", "Máy ký TP.HCM")));
        Assert.Equal("Đã chọn máy chủ ký Máy ký TP.HCM", Status(window));

        Click(window, Row(window, "UsersList", "Trần Thị Lan"), "Khóa");
        await Until(() => Texts(Row(window, "UsersList", "Trần Thị Lan")).Contains("Đã khóa"));
        Assert.Contains("Mở khóa", Texts(Row(window, "UsersList", "Trần Thị Lan")));

        // Setting SelectedItem directly runs OnRoleSelectionChanged, which posts the new role.
        Row(window, "UsersList", "kiemtoan").GetVisualDescendants().OfType<ComboBox>().Single().SelectedItem = "admin";
        await Until(() => Status(window) == "Đã đổi vai trò");
        Assert.Contains("admin", Texts(Row(window, "UsersList", "kiemtoan")));

        Click(window, Row(window, "UsersList", "Lê Minh Tâm"), "🗑");
        // The row count drops from four to three once the delete shows.
        await Until(() => Rows(window, "UsersList").Length == 3);
        Assert.DoesNotContain(Rows(window, "UsersList"), r => Texts(r).Contains("Lê Minh Tâm"));
        window.Close();
    }

    [AvaloniaFact]
    public async Task Selecting_an_offline_host_keeps_the_host_in_use_and_shows_why()
    {
        using var backend = CoreStub.Start();
        var window = await Open();
        // An online host is chosen first so the in-use marker starts in a known place.
        Click(window, Row(window, "HostsList", "Máy ký Hà Nội"), "Chọn");
        await Until(() => Texts(Row(window, "HostsList", "Máy ký Hà Nội")).Contains("✓ Đang dùng"));

        // The stub refuses an offline host without changing the sign mode, so the first host stays
        // in use and the status shows the refusal.
        Click(window, Row(window, "HostsList", "Máy ký Đà Nẵng"), "Chọn");
        await Until(() => Status(window) == "Máy chủ ký đang ngoại tuyến: Máy ký Đà Nẵng");
        Assert.Contains("✓ Đang dùng", Texts(Row(window, "HostsList", "Máy ký Hà Nội")));
        Assert.Contains("Chọn", Texts(Row(window, "HostsList", "Máy ký Đà Nẵng")));
        window.Close();
    }
}
