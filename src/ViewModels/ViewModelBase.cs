using CommunityToolkit.Mvvm.ComponentModel;

namespace SolvaDex.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
}
