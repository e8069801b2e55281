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
using Helpers.UnixTerminal;

namespace TA.Ui.Window.Notifications.View;

[PreviewableWindow]
public partial class Notification : BaseCustomWindow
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
		// Avalonia's primary screen stands for the WinForms one (the program targets net10.0 on Linux too).
		if (Screens.Primary == null)
			return TryGetXrandrData();
		return [
			Screens.Primary.WorkingArea.Right,
			Screens.Primary.WorkingArea.Bottom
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
		TA.Ui.Platform.Win.Windows.RemoveFromAltTab(this);

		base.OnOpened(e);
	}
}
