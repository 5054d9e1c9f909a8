/*
 * Plays an outside caller posting to the stub's /api/sign while the main window runs. The stub
 * holds the request as pending, a PinDialog owned by the window opens, and the answer typed there
 * decides the reply. The test goes through a correct PIN, a wrong one and Escape, and checks each
 * reply and the log row it adds.
 */
using System.Security.Cryptography;
using System.Text;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using SolvaDex.Stubs;
using static SolvaDex.Tests.MainWindowTests;

namespace SolvaDex.Tests;

public class PinPromptTests
{
    /// A signing request made from outside the app, as an invoicing page would.
    private static Task<SignFileResp> Sign(string invoiceId, string data) => Task.Run(() =>
        ApiClient.RequestAsync<SignFileResp>("http://127.0.0.1:28765/api/sign", "POST",
            new() { ["company"] = "Công ty CP Bình Minh", ["taxCode"] = "0109876543", ["invoiceId"] = invoiceId, ["data"] = data }, timeoutSec: 60));

    private static async Task<PinDialog> Dialog(Window window)
    {
        // Polls until the window owns a PinDialog, then requires exactly one.
        await Until(() => window.OwnedWindows.OfType<PinDialog>().Any());
        return window.OwnedWindows.OfType<PinDialog>().Single();
    }

    [AvaloniaFact]
    public async Task Pin_prompt_opens_and_its_answer_signs_fails_or_cancels()
    {
        using var backend = CoreStub.Start();
        var window = await Open();

        var reply = Sign("HD-0100", "hóa đơn 100");
        var dialog = await Dialog(window);
        Assert.Equal("Công ty CP Bình Minh", dialog.FindControl<TextBlock>("CompanyText")!.Text);
        dialog.KeyTextInput("123456");
        dialog.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        Assert.True((await reply).Success);
        // The expected hash is the lower-case hex SHA-256 of the UTF-8 data, as the stub logs it.
        var hash = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes("hóa đơn 100")));
        // The data starts with two logs and each answer adds one, giving three, four and then five
        // rows.
        await Until(() => Rows(window, "LogsList").Length == 3);
        // The filter keeps only the operation, status and hash, leaving out the time and duration,
        // which vary from run to run.
        Assert.Equal(["HD-0100", "Thành công", hash], Texts(Row(window, "LogsList", "HD-0100")).Where(t => t == hash || t.StartsWith("HD") || t == "Thành công"));

        reply = Sign("HD-0101", "x");
        dialog = await Dialog(window);
        dialog.KeyTextInput("000000");
        dialog.KeyPressQwerty(PhysicalKey.Enter, RawInputModifiers.None);
        Assert.Equal("Sai mã PIN", (await reply).Error);
        await Until(() => Rows(window, "LogsList").Length == 4);
        Assert.Contains("Thất bại", Texts(Row(window, "LogsList", "HD-0101")));

        reply = Sign("HD-0102", "y");
        (await Dialog(window)).KeyPressQwerty(PhysicalKey.Escape, RawInputModifiers.None);
        Assert.Equal("Người dùng hủy", (await reply).Error);
        await Until(() => Rows(window, "LogsList").Length == 5);
        Assert.Contains("Đã hủy", Texts(Row(window, "LogsList", "HD-0102")));
        window.Close();
    }
}
