/*
 * Holds the main window's state: the header message, the progress bar, and whether the certificate
 * list or the log is shown. Update progress arrives through UpdateProgress, which sets
 * ProgressBarValue on the UI thread. That setter records ETA timing and re-raises every derived
 * status text. SetHeaderProgress reuses the same bar for plain progress without turning on update
 * mode. StartUpdateUi enters update mode before any value arrives, and SetUpdateVersions or
 * SetMockUpdateMode supply the version line.
 */
using System;
using Avalonia.Threading;
using ReactiveUI;
using QuataVik.Properties;

namespace QuataVik.ViewModels;

public class MainViewModel : ViewModelBase
{
	/// <summary>
	/// Falls back to built-in text when the resource is blank. TopMessage compares against this
	/// exact string, ordinally, to set IsSelectCertificateMessage.
	/// </summary>
	private static readonly string SelectCertificateMessage =
		string.IsNullOrWhiteSpace(Resources.SELECT_CERTIFICATE_MESSAGE) ? "Please, select a certificate" : Resources.SELECT_CERTIFICATE_MESSAGE;

	private readonly TimeProvider _timeProvider;
	private int _progressBarValue;
	private DateTimeOffset? _updateStartedAt;
	private int _lastProgressValue;
	private DateTimeOffset? _lastProgressAt;
	/// <summary>
	/// Marks update mode. IsUpdating, IsUpdateIndeterminate, ShowCertificates and ShowLog all read
	/// it.
	/// </summary>
	private bool _hasUpdateProgress;
	private string? _updateFromVersion;
	private string? _updateToVersion;
	private bool _isMockUpdate;
	private bool _isSelectCertificateMessage;

	private string _topMessage =
		string.IsNullOrWhiteSpace(Resources.WELCOME_MESSAGE) ? "Welcome to Torterex propojka app!" : Resources.WELCOME_MESSAGE;

	public MainViewModel(CertificateSelectViewModel certificateSelect, LegendPanelViewModel legendPanel, LogViewModel log, TimeProvider timeProvider)
	{
		CertificateSelect = certificateSelect;
		LegendPanel = legendPanel;
		Log = log;
		_timeProvider = timeProvider;

		// Values may be reported from another thread, so each set is posted to the UI thread and
		// its change notifications are raised there.
		UpdateProgress = new Progress<int>(v => Dispatcher.UIThread.Post(() => ProgressBarValue = v));

		// ShowCertificates and ShowLog read Log.IsVisible, so both are re-raised whenever the
		// log's visibility changes.
		this.WhenAnyValue(x => x.Log.IsVisible).Subscribe(_ =>
		{
			this.RaisePropertyChanged(nameof(ShowCertificates));
			this.RaisePropertyChanged(nameof(ShowLog));
		});
	}

	public CertificateSelectViewModel CertificateSelect { get; }

	public LegendPanelViewModel LegendPanel { get; }

	public LogViewModel Log { get; }

	public IProgress<int> UpdateProgress { get; }

	public string TopMessage
	{
		get => _topMessage;
		set
		{
			this.RaiseAndSetIfChanged(ref _topMessage, value);
			// The flag is recomputed on every assignment, even when the message text itself is
			// unchanged.
			IsSelectCertificateMessage = string.Equals(value, SelectCertificateMessage, StringComparison.Ordinal);
		}
	}

	public int ProgressBarValue
	{
		get => _progressBarValue;
		set
		{
			// Skips UpdateEtaState and all the notifications below when the value is the same.
			if (_progressBarValue == value)
			{
				return;
			}

			this.RaiseAndSetIfChanged(ref _progressBarValue, value);
			// This must run before the notifications, because IsUpdating and UpdateEtaText read
			// the state it sets.
			UpdateEtaState(value);
			this.RaisePropertyChanged(nameof(IsUpdating));
			this.RaisePropertyChanged(nameof(CanExit));
			this.RaisePropertyChanged(nameof(IsUpdateIndeterminate));
			this.RaisePropertyChanged(nameof(UpdateStatus));
			this.RaisePropertyChanged(nameof(UpdateProgressText));
			this.RaisePropertyChanged(nameof(UpdateEtaText));
			this.RaisePropertyChanged(nameof(UpdateVersionText));
			this.RaisePropertyChanged(nameof(ShowCertificates));
			this.RaisePropertyChanged(nameof(ShowLog));
		}
	}

	/// <summary>Shows plain header progress (0-100) without entering update mode.</summary>
	public void SetHeaderProgress(int value)
	{
		// For example, 150 becomes 100 and -5 becomes 0.
		var clamped = Math.Clamp(value, 0, 100);
		if (_progressBarValue == clamped)
		{
			return;
		}

		// The field is written directly so UpdateEtaState is skipped, and any recorded ETA timing
		// stays as it was.
		_progressBarValue = clamped;
		_hasUpdateProgress = false;
		this.RaisePropertyChanged(nameof(ProgressBarValue));
		this.RaisePropertyChanged(nameof(UpdateProgressText));
		this.RaisePropertyChanged(nameof(IsUpdating));
		this.RaisePropertyChanged(nameof(CanExit));
		this.RaisePropertyChanged(nameof(IsUpdateIndeterminate));
		this.RaisePropertyChanged(nameof(UpdateStatus));
		this.RaisePropertyChanged(nameof(ShowCertificates));
		this.RaisePropertyChanged(nameof(ShowLog));
	}

	/// <summary>
	/// Reaching 100 ends update mode here even if the flag is still set.
	/// </summary>
	public bool IsUpdating => _hasUpdateProgress && ProgressBarValue < 100;

	public bool CanExit => !IsUpdating;

	public bool IsUpdateIndeterminate => ProgressBarValue <= 0 && _hasUpdateProgress;

	public string UpdateStatus => ProgressBarValue switch
	{
		<= 0 => Resources.UPDATE_STATUS_PREPARING,
		< 100 => Resources.UPDATE_STATUS_DOWNLOADING,
		_ => Resources.UPDATE_STATUS_APPLYING,
	};

	public string UpdateProgressText =>
		ProgressBarValue > 0 ? $"{ProgressBarValue}%" : Resources.UPDATE_PROGRESS_STARTING;

	public string UpdateEtaText
	{
		get
		{
			// An ETA is shown only strictly between 0 and 100, and only once a start time is
			// recorded.
			if (ProgressBarValue <= 0 || ProgressBarValue >= 100 || _updateStartedAt is not { } startedAt)
			{
				return Resources.UPDATE_ETA_UNKNOWN;
			}

			var elapsed = _timeProvider.GetUtcNow() - startedAt;
			if (elapsed.TotalSeconds <= 2d)
			{
				return Resources.UPDATE_ETA_CALCULATING;
			}

			// The rate is percent per second, averaged since the start. For example, 25% after 50
			// s gives 0.5 %/s, so 75 / 0.5 = 150 s, shown as 02:30.
			var progress = Math.Max(1, ProgressBarValue);
			var rate = progress / elapsed.TotalSeconds;
			// At or below 0.01 %/s the calculating text is kept instead of a huge estimate.
			if (rate <= 0.01)
			{
				return Resources.UPDATE_ETA_CALCULATING;
			}

			var remaining = TimeSpan.FromSeconds(Math.Max(0d, (100 - progress) / rate));
			// From one hour up, total hours lead the text, so 3725 s is shown as 01:02:05.
			var remainingText = remaining.TotalHours >= 1d
				? $"{(int)remaining.TotalHours:D2}:{remaining.Minutes:D2}:{remaining.Seconds:D2}"
				: $"{remaining.Minutes:D2}:{remaining.Seconds:D2}";
			return string.Format(Resources.UPDATE_ETA_PREFIX, remainingText);
		}
	}

	public string UpdateVersionText
	{
		get
		{
			if (_isMockUpdate)
			{
				return Resources.UPDATE_MODE_TEST;
			}

			// Either version alone is enough to build the text; the missing one shows as "?".
			if (string.IsNullOrWhiteSpace(_updateFromVersion) && string.IsNullOrWhiteSpace(_updateToVersion))
			{
				return Resources.UPDATE_VERSION_UNKNOWN;
			}

			return string.Format(Resources.UPDATE_VERSION_FORMAT,
				string.IsNullOrWhiteSpace(_updateFromVersion) ? "?" : _updateFromVersion,
				string.IsNullOrWhiteSpace(_updateToVersion) ? "?" : _updateToVersion);
		}
	}

	public void StartUpdateUi()
	{
		_hasUpdateProgress = true;
		// ??= keeps an existing start time, so calling this again mid-update does not restart the
		// ETA clock.
		_updateStartedAt ??= _timeProvider.GetUtcNow();

		this.RaisePropertyChanged(nameof(IsUpdating));
		this.RaisePropertyChanged(nameof(CanExit));
		this.RaisePropertyChanged(nameof(IsUpdateIndeterminate));
		this.RaisePropertyChanged(nameof(UpdateStatus));
		this.RaisePropertyChanged(nameof(UpdateProgressText));
		this.RaisePropertyChanged(nameof(UpdateEtaText));
		this.RaisePropertyChanged(nameof(ShowCertificates));
		this.RaisePropertyChanged(nameof(ShowLog));
	}

	/// <summary>
	/// A value of 0 or more turns update mode on, and 100 or more turns it off. A value of 0 or
	/// less clears the timing, so the next positive value starts a fresh clock. Later values update
	/// the last-progress pair only when they increase.
	/// </summary>
	private void UpdateEtaState(int newValue)
	{
		if (newValue >= 0)
		{
			_hasUpdateProgress = true;
		}

		if (newValue >= 100)
		{
			_hasUpdateProgress = false;
		}

		if (newValue <= 0)
		{
			_updateStartedAt = null;
			_lastProgressValue = 0;
			_lastProgressAt = null;
			return;
		}

		if (_updateStartedAt is null)
		{
			_updateStartedAt = _timeProvider.GetUtcNow();
			_lastProgressValue = newValue;
			_lastProgressAt = _updateStartedAt;
			return;
		}

		if (newValue > _lastProgressValue)
		{
			_lastProgressValue = newValue;
			_lastProgressAt = _timeProvider.GetUtcNow();
		}
	}

	public void SetUpdateVersions(string fromVersion, string toVersion)
	{
		// Passing real versions turns test mode off; calling SetMockUpdateMode(true) afterwards
		// hides them again.
		_isMockUpdate = false;
		_updateFromVersion = fromVersion;
		_updateToVersion = toVersion;
		this.RaisePropertyChanged(nameof(UpdateVersionText));
	}

	public void SetMockUpdateMode(bool enabled)
	{
		_isMockUpdate = enabled;
		this.RaisePropertyChanged(nameof(UpdateVersionText));
	}

	public bool IsSelectCertificateMessage
	{
		get => _isSelectCertificateMessage;
		set => this.RaiseAndSetIfChanged(ref _isSelectCertificateMessage, value);
	}

	/// <summary>
	/// While an update runs, both panels are hidden.
	/// </summary>
	public bool ShowCertificates => !Log.IsVisible && !IsUpdating;

	public bool ShowLog => Log.IsVisible && !IsUpdating;
}
