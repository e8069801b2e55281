using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using obveLin.Services;
using obveLin.Models;
using Avalonia.Threading;
using Avalonia.Styling;

namespace obveLin.Views;

public partial class MountsView : UserControl
{
}
