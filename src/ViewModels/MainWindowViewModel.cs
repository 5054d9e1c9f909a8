using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace SolvaDex.ViewModels;

public partial class MainWindowViewModel : ViewModelBase
{
}
