namespace ZenbeTra.Services.Toast
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading.Tasks;
	using ZenbeTra.Core.Parallel;
	using ZenbeTra.Models;
	using ZenbeTra.Models.Enums;
	using ZenbeTra.Services.Message;

	/// <summary>
	/// Define the methods used for managing all of the supported <see cref="Toast"/> overlays in the app.
	/// </summary>
	public class ToastService : IToastService
	{
		#region Constants
		private const string TOAST_SENT_KEY = "ToastSent";
		#endregion

		#region Fields
		private readonly IMessageService _messageService;
		private readonly List<IToastReceiver> _overlays = [];
		private readonly ObservableCollection<ToastInfo> _pastToasts = [];
		private int _unreadCount;
		private readonly object _toastLock = new();
		/// <summary>
		/// Last status per view and state, used to drop repeated toasts and to clear toasts of the
		/// opposite state.
		/// </summary>
		private readonly Dictionary<ToastKey, string> _lastStatuses = [];
		#endregion

		#region Properties
		/*
		 * The keys are used for tracking the last toast status.
		 * The opposite keys are used for removing the opposite toast messages when needed.
		 * e.g. When Online, toasts saying Offline is removed.
		 */
		private static readonly Dictionary<ToastKey, ToastKey> _oppositeStates =
			new() {
				// Offline puts Online as the opposite
				{ new ToastKey(ViewType.NVRPlaybackView, ToastState.Offline), new ToastKey(ViewType.NVRPlaybackView, ToastState.Online) },

				// Online puts Offline as the opposite
				{ new ToastKey(ViewType.NVRPlaybackView, ToastState.Online), new ToastKey(ViewType.NVRPlaybackView, ToastState.Offline) },

				// Offline puts Online as the opposite
				{ new ToastKey(ViewType.HomeView, ToastState.Offline), new ToastKey(ViewType.HomeView, ToastState.Online) },

				// Online puts Offline as the opposite
				{ new ToastKey(ViewType.HomeView, ToastState.Online), new ToastKey(ViewType.HomeView, ToastState.Offline) },

				// Alarm puts No Alarm as the opposite
				{ new ToastKey(ViewType.DeviceCameraView, ToastState.Alarm), new ToastKey(ViewType.DeviceCameraView, ToastState.NoAlarm) },

				// No Alarm puts Alarm as the opposite
				{ new ToastKey(ViewType.DeviceCameraView, ToastState.NoAlarm), new ToastKey(ViewType.DeviceCameraView, ToastState.Alarm) },
			};
		#endregion

		public ToastService(IMessageService messageService)
		{
			_messageService = messageService;
		}

		/// <summary>
		/// Show a toast message, queued to be shown in the future when the receiver is ready to receive them.
		/// </summary>
		/// <param name="message">The message for the toast overlay to show to the user.</param>
		/// <param name="messageType">The message type of the toast.</param>
		/// <param name="context">The viewtype context in which a toast is to be displayed.</param>
		/// <param name="action">Optional action to execute when the user performs an action on the toast message.</param>
		/// <param name="secondaryMessage">Secondary message to show to the user.</param>
		public async Task ShowQueue(string message, MessageType messageType, ViewType context, Action? action = null, string? secondaryMessage = null, ToastState stateKey = ToastState.None, string? currentStatus = null)
		{
			var key = new ToastKey(context, stateKey);

			lock (_toastLock)
			{
				// A toast is dropped only when it matches the newest one in text and secondary
				// text and the status for this key is unchanged; a key never seen before always
				// passes.
				var stackToast = _pastToasts.FirstOrDefault();
				if (stackToast != null &&
					string.Equals(stackToast.Message, message, StringComparison.Ordinal) &&
					string.Equals(stackToast.SecondaryMessage, secondaryMessage, StringComparison.Ordinal) &&
					_lastStatuses.TryGetValue(key, out var prevStatus) &&
					string.Equals(prevStatus, currentStatus, StringComparison.Ordinal))
					return;

				// Keys in _oppositeStates clear the toasts of the opposite state first, e.g. an
				// Online toast on HomeView removes earlier Offline ones.
				if (_oppositeStates.TryGetValue(key, out var oppositeKey))
				{
					// The opposite status is removed before the filter runs, so GetValueOrDefault
					// in the filter yields null and only toasts whose text equals the opposite
					// state name are removed.
					_lastStatuses.Remove(oppositeKey);

					// ToList copies the matches first because removing while iterating the
					// collection would throw.
					foreach (var toast in _pastToasts.Where(t => t.Message == oppositeKey.State.ToString() ||
																t.Message == _lastStatuses.GetValueOrDefault(oppositeKey)).ToList())
					{
						_pastToasts.Remove(toast);
					}
				}

				// Stored after the duplicate check so the next identical call with the same status
				// is dropped.
				_lastStatuses[key] = currentStatus;

				_pastToasts.Insert(0, new ToastInfo()
				{
					MessageType = messageType,
					Message = message,
					SecondaryMessage = secondaryMessage,
					Time = DateTime.Now,
					Action = action
				});

				// The count and the message are both updated inside the lock so listeners see the
				// counts in order.
				_unreadCount++;
				_messageService.Send(TOAST_SENT_KEY, _unreadCount);
			}


			// The toast stays in the history even when no overlay is registered, so it can be read
			// later.
			if (_overlays.Count == 0)
				return;

			await Task.Run(() =>
			{
				var toast = new Toast()
				{
					MessageType = messageType,
					Message = message,
					SecondaryMessage = secondaryMessage,
					DisplayTime = TimeSpan.FromSeconds(3),
					Action = action
				};

				//We always want the last registered one to run
				_overlays.First().Show(toast);
			});
		}

		/// <summary>
		/// Show a toast message.
		/// </summary>
		/// <param name="message">The message for the toast overlay to show to the user.</param>
		/// <param name="seconds">The duration, in seconds, that the toast is to be overlayed onto the application.</param>
		/// <param name="messageType">The message type of the toast.</param>
		/// <param name="action">Optional action to execute when the user performs an action on the toast message.</param>
		/// <param name="secondaryMessage">Secondary message to show to the user.</param>
		public async Task Show(string message, int seconds = 5, MessageType messageType = MessageType.Info, Action? action = null, string? secondaryMessage = null)
		{
			// The history insert is posted through ParallelHelper, while the unread count below is
			// updated at once outside any lock.
			ParallelHelper.Post(() =>
			{
				//Insert so it is the first to show in the past toast list
				_pastToasts.Insert(0, new ToastInfo()
				{
					MessageType = messageType,
					Message = message,
					SecondaryMessage = secondaryMessage,
					Time = DateTime.Now,
					Action = action
				});
			});

			_unreadCount++;
			_messageService.Send(TOAST_SENT_KEY, _unreadCount);

			if (_overlays.Count == 0)
				return;

			await Task.Run(() =>
			{
				var toast = new Toast()
				{
					MessageType = messageType,
					Message = message,
					SecondaryMessage = secondaryMessage,
					DisplayTime = new TimeSpan(0, 0, seconds),
					Action = action
				};

				//We always want the last registered one to run
				_overlays.First().Show(toast);
			});
		}

		/// <summary>
		/// Register an overlay toast service receiver.
		/// </summary>
		/// <param name="overlay">The overlay toast service receiver.</param>
		public void Register(IToastReceiver overlay)
		{
			//Insert an overlay toast service receiver so it is the first to show
			_overlays.Insert(0, overlay);
		}

		/// <summary>
		/// Unregister an overlay toast service receiver.
		/// </summary>
		/// <param name="overlay">The overlay toast service receiver.</param>
		public void Unregister(IToastReceiver overlay) => _overlays.Remove(overlay);

		/// <summary>
		/// Gets a list of past toasts in case the user does not acknowledge or respond
		/// to the user.
		/// </summary>
		public ObservableCollection<ToastInfo> GetPastToasts() => _pastToasts;

		/// <summary>
		/// Gets the number of unread messages since the application was launched. This only
		/// includes toasts shown.
		/// </summary>
		public int GetUnreadCount() => _unreadCount;

		/// <summary>
		/// Resets the unread count to zero.
		/// </summary>
		public void ResetUnreadCount()
		{
			// Listeners are told about the reset through the same key used for new toasts.
			_unreadCount = 0;
			_messageService.Send(TOAST_SENT_KEY, _unreadCount);
		}

		// Record for tracking last toast status 
		public record ToastKey(ViewType Context, ToastState State);
	}
}
