/*
 * Shows a PIN entry window that can display the signing mode, company, tax code and invoice from a
 * PendingPrompt. Confirming with OK or Enter closes it with a PinResult carrying a non-empty
 * trimmed PIN, while Cancel or Escape closes it with Cancelled set.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;

namespace SolvaDex;

public partial class PinDialog : Window
{
    /// <summary>
    /// Assigned in InitializeComponent, so it is set before any handler can read it.
    /// </summary>
    private TextBox _pinBox = null!;
    public PinDialog()
    {
        InitializeComponent();
    }

    // Constructor nhận PendingPrompt — hiển thị thông tin hóa đơn/tờ khai
    public PinDialog(PendingPrompt p) : this()
    {
        // Only "online", in any letter case, selects remote mode; any other value, including null,
        // shows local mode.
        bool isOnline = string.Equals(p.SignMode, "online", StringComparison.OrdinalIgnoreCase);

        this.FindControl<TextBlock>("ModeText")!.Text =
            isOnline ? "ĐANG KÝ TỪ XA (ONLINE)" : "CẮM TRỰC TIẾP (LOCAL)";
        this.FindControl<TextBlock>("ModeText")!.Foreground =
            SolidColorBrush.Parse(isOnline ? "#1E63D8" : "#0E9F6E");

        this.FindControl<TextBlock>("CompanyText")!.Text =
            string.IsNullOrEmpty(p.Company) ? "ĐƠN VỊ MẪU" : p.Company;
        this.FindControl<TextBlock>("TaxText")!.Text =
            string.IsNullOrEmpty(p.TaxCode) ? "0100000000" : p.TaxCode;
        this.FindControl<TextBlock>("InvoiceText")!.Text =
            string.IsNullOrEmpty(p.InvoiceId) ? "Ký hóa đơn / tờ khai" : p.InvoiceId;
    }
    /// <summary>
    /// The PendingPrompt constructor calls this() first, so the controls are loaded before its
    /// FindControl calls.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        _pinBox = this.FindControl<TextBox>("PinBox")!;

        // Nút bấm
        this.FindControl<Button>("OkBtn")!.Click += (_, _) => Confirm();
        this.FindControl<Button>("CancelBtn")!.Click += (_, _) => Cancel();

        // Hiện cửa sổ xong → focus + đưa lên trên cùng
        Opened += (_, _) =>
        {
            Activate();
            Dispatcher.UIThread.Post(() =>
            {
                _pinBox.Focus();
            }, DispatcherPriority.Input);
        };

        KeyDown += OnKeyDown;
    }

    // ── Phím tắt bàn phím ────────────────────────────────────────
    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter) { Confirm(); e.Handled = true; }
        if (e.Key == Key.Escape) { Cancel(); e.Handled = true; }
    }

    private void Confirm()
    {
        // A PIN of "  " trims to "", shows the error and leaves the dialog open.
        var pin = _pinBox.Text?.Trim() ?? "";
        if (string.IsNullOrEmpty(pin))
        {
            var err = this.FindControl<TextBlock>("ErrText")!;
            err.Text = "⚠️ Vui lòng nhập mã PIN Token!";
            err.IsVisible = true;
            return;
        }
        Close(new PinResult { Pin = pin, Cancelled = false });
    }

    private void Cancel()
    {
        Close(new PinResult { Pin = null, Cancelled = true });
    }
}
