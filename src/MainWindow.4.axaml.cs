using Avalonia.Controls;

namespace SolvaDex;

public partial class MainWindow : Window
{
}
