/*
 * Base for the row view models: it adds change notification from ObservableObject, the shared
 * status brushes, and a joiner that skips null or empty parts.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SolvaDex.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
    protected static readonly IBrush Green = Brush.Parse("#0E9F6E"), Red = Brush.Parse("#DC2626"), Grey = Brush.Parse("#8B95A5");

    /// The present parts, joined by " · ".
    protected static string Join(params string?[] parts) => string.Join(" · ", parts.Where(p => !string.IsNullOrEmpty(p)));
}
