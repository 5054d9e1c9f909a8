/*
 * Maps one sign log to the texts and brushes of its row. Known status codes get Vietnamese labels
 * and colours, and any other code shows as it is, in grey.
 */
using Avalonia.Media;

namespace SolvaDex.ViewModels;

/// A sign log, as MainWindow.SignLogCard.Build shows it.
public class LogRowViewModel(SignLog log) : ViewModelBase
{
    public string? OpName => log.Operation;
    public string? StatusText => log.Status switch { "success" => "Thành công", "failed" => "Thất bại", "cancelled" => "Đã hủy", var other => other };
    public IBrush StatusBrush => log.Status switch { "success" => Green, "failed" => Red, _ => Grey };
    public string? Time => log.SignedAt;
    public string? HashText => log.HashHex;
    public bool HasHash => !string.IsNullOrEmpty(log.HashHex);
    /// <summary>
    /// A missing duration gives an empty text. For example, 1840 gives "1840 ms".
    /// </summary>
    public string DurationText => log.DurationMs is int ms ? $"{ms} ms" : "";
    public string? ErrorText => log.ErrorMsg;
    public bool HasError => !string.IsNullOrEmpty(log.ErrorMsg);
}
