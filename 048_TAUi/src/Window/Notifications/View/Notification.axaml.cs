using Avalonia.Interactivity;
using Helpers.SystemInfo;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TA.Ui.Interfaces.Attributes;
using TA.Ui.Platform.Win;
using TA.Ui.Window.Base.View;
using System.Windows.Forms;
using Helpers.UnixTerminal;

namespace TA.Ui.Window.Notifications.View;

[PreviewableWindow]
public class Notification : BaseCustomWindow
{
	private readonly int[] _screenResolution;

	public Notification() : this(true)
	{
		EnableDragAndDrop = false;
	}

	public Notification(bool shouldCalculateTaskBar)
	{
		InitializeComponent();

		EnableDragAndDrop = false;

		if (shouldCalculateTaskBar)
		{
			_screenResolution = CalculateTaskBar();
		}
		else
		{
			if (Screens.Primary != null)
				_screenResolution = new int[] { Screens.Primary.Bounds.Width, Screens.Primary.Bounds.Height };
			else
				_screenResolution = TryGetXrandrData();
		}
	}

	private int[] TryGetXrandrData()
	{
		var res = TerminalAdapter.GetCommandResultTrimmed("xrandr");
		if (res.ExitCode != 0)
		{
			return [1280, 1024];
		}

		var match = Regex.Match(res.StdOut, @"(\d+)x(\d+)\+0\+0");
		try
		{
			return [Convert.ToInt32(match.Groups[1].Value), Convert.ToInt32(match.Groups[2].Value)];
		}
		catch
		{
			return [1280, 1024];
		}
	}

	private int[] CalculateTaskBar()
	{
		return [
			Screen.PrimaryScreen.WorkingArea.Right,
			Screen.PrimaryScreen.WorkingArea.Bottom
		];
	}

	protected override void OnOpened(EventArgs e)
	{
		int taskbarSize = 20;
		if (OsTypeHelper.IsLinux())
		{
			taskbarSize = 50;
		}

		Position = PixelPoint.FromPoint(new Point(_screenResolution[0] - Width - 20, _screenResolution[1] - Height - taskbarSize), 1);
		Windows.RemoveFromAltTab(this);

		base.OnOpened(e);
	}

	[GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.2.5.0")]
	[ExcludeFromCodeCoverage]
	public void InitializeComponent([global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Required for backwards-compatibility")] bool loadXaml = true, [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Required for backwards-compatibility")] bool attachDevTools = true)
	{
		if (loadXaml)
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
