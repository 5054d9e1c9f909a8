/*
 * Drives PinDialog headlessly. It checks that the prompt's company, tax code, invoice and online
 * mode show. A blank PIN shows an error and leaves the dialog open, Enter with a PIN completes
 * ShowDialog with that PIN, and Escape completes it as cancelled with no PIN.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;

namespace SolvaDex.Tests;

public class PinDialogTests
{
    private static string? Text(Window w, string name) => w.FindControl<TextBlock>(name)!.Text;

    private static void Press(Window w, PhysicalKey key)
    {
        // Running dispatcher jobs after the key press lets its handlers finish before the test
        // asserts.
        w.KeyPressQwerty(key, RawInputModifiers.None);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public void Shows_the_prompt_refuses_a_blank_pin_and_returns_the_answer()
    {
        var owner = new Window();
        owner.Show();
        var dialog = new PinDialog(new PendingPrompt { Company = "Cty An Phát", TaxCode = "0312345678", InvoiceId = "HD-0042", SignMode = "online" });
        var answer = dialog.ShowDialog<PinResult?>(owner);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("Cty An Phát", Text(dialog, "CompanyText"));
        Assert.Equal("0312345678", Text(dialog, "TaxText"));
        Assert.Equal("HD-0042", Text(dialog, "InvoiceText"));
        Assert.Equal("ĐANG KÝ TỪ XA (ONLINE)", Text(dialog, "ModeText"));

        // Three spaces count as a blank PIN, so the error shows and the dialog task stays
        // incomplete.
        dialog.KeyTextInput("   ");
        Press(dialog, PhysicalKey.Enter);
        Assert.True(dialog.FindControl<TextBlock>("ErrText")!.IsVisible);
        Assert.False(answer.IsCompleted);

        // Clearing the box first keeps the typed PIN from being appended to the spaces.
        dialog.FindControl<TextBox>("PinBox")!.Text = "";
        dialog.KeyTextInput("123456");
        Press(dialog, PhysicalKey.Enter);
        Assert.True(answer.IsCompleted);
        Assert.Equal("123456", answer.Result!.Pin);
        Assert.False(answer.Result.Cancelled);

        // An empty prompt is enough to test Escape.
        var second = new PinDialog(new PendingPrompt());
        var cancelled = second.ShowDialog<PinResult?>(owner);
        Dispatcher.UIThread.RunJobs();
        Press(second, PhysicalKey.Escape);
        Assert.True(cancelled.Result!.Cancelled);
        Assert.Null(cancelled.Result.Pin);
    }
}
