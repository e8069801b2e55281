namespace ZenbeTra.Services.Survey
{
	using System;
	using System.Net;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text.Json;
	using System.Threading;
	using System.Threading.Tasks;
	using ZenbeTra.Core.Extension;
	using ZenbeTra.Logging;
	using ZenbeTra.Models;

	/// <summary>
	/// Service to get information about ZenbeTra software surveys.
	/// </summary>
	public class SoftwareSurveyService : ISoftwareSurveyService
	{
		#region Properties
		/// <summary>
		/// Determine if the Cronos Software Survey API is in beta or not.
		/// </summary>
		public bool IsBeta { get; private set; } = ServiceConstants.SoftwareSurvey.IsBeta;

		/// <summary>
		/// Determine if the Cronos Software Survey API is in prod or not.
		/// </summary>
		private bool IsProd { get; set; } = ServiceConstants.SoftwareSurvey.IsProd;

		/// <summary>
		/// Cronos parameters instance
		/// </summary>
		public Cronos Cronos { get; private set; }

		#endregion

		/// <summary>
		/// Method to get the latest version from cronos api.
		/// </summary>
		private async Task<Cronos> GetCronosData(CancellationTokenSource tokenSource = null)
		{
			try
			{
				using (var webClient = new WebClient())
				{
					// The endpoint is picked from the OS and build channel; beta wins over prod,
					// and with neither flag the dev endpoint is used.
					string apiUrl = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
						? IsBeta
								? $"{ServiceConstants.SoftwareSurvey.Address}v1/version/SW/ZENBETRA-PESQUISA-WINDOWS/beta/latest"
								: IsProd
									? $"{ServiceConstants.SoftwareSurvey.Address}v1/version/SW/ZENBETRA-PESQUISA-WINDOWS/prod/latest"
									: $"{ServiceConstants.SoftwareSurvey.Address}v1/version/SW/ZENBETRA-PESQUISA-WINDOWS/dev/latest"
						: IsBeta
								? $"{ServiceConstants.SoftwareSurvey.Address}v1/version/SW/ZENBETRA-PESQUISA-MACOS/beta/latest"
								: IsProd
									? $"{ServiceConstants.SoftwareSurvey.Address}v1/version/SW/ZENBETRA-PESQUISA-MACOS/prod/latest"
									: $"{ServiceConstants.SoftwareSurvey.Address}v1/version/SW/ZENBETRA-PESQUISA-MACOS/dev/latest";

					// waitTime is passed on but DownloadString does not read it.
					var result = await DownloadString(webClient, apiUrl, 2000, tokenSource);

					// An empty reply is treated like a failed request and returns null, not a
					// parse error.
					if (string.IsNullOrWhiteSpace(result))
						return null;

					return JsonSerializer.Deserialize<Cronos>(result);
				}
			}
			catch (WebException webException)
			{
				Log.Trace(webException, "GetCronosData", webException.Message);
				return null;
			}
			catch (Exception ex)
			{
				Log.Trace(ex, "Get remote version");
				return null;
			}
		}

		private async Task<string> DownloadString(WebClient webClient, string url, int waitTime = 2000, //2s
			CancellationTokenSource tokenSource = null)
		{
			// Without a token source the download cannot be cancelled; the token only stops the
			// task if it is cancelled before the download starts.
			var token = tokenSource?.Token ?? CancellationToken.None;

			return await Task.Run(() =>
			{
				try
				{
					// Errors are logged and turned into null, so callers only need a null check.
					return webClient.DownloadString(url);
				}
				catch (WebException ex)
				{
					Log.Trace($"Network issue while downloading from {url.ObfuscateUrl()}: {ex.Message}");
					return null;
				}
				catch (Exception ex)
				{
					Log.Trace($"Unexpected error while downloading from {url.ObfuscateUrl()}: {ex.Message}");
					return null;
				}
			}, token);
		}

		/// <summary>
		/// Verify if there is any survey to show to the user.
		/// </summary>
		/// <param name="tokenSource">A cancellation token passed. Used for cancel requests in case the app is closing.</param> 
		/// <returns>If should run the survey service or not.</returns>
		public async Task<bool> ExistsSurvey(CancellationTokenSource tokenSource = null)
		{
			try
			{
				// Get data from Cronos (can return null in case of errors)
				Cronos = await GetCronosData(tokenSource);
				// GetCronosData returns null on any error, so a failed request and an empty reply
				// both end here as no survey.
				if (Cronos == null)
				{
					Log.Trace("Cronos data is null.");
					return false;
				}

				// Validate Version is not empty or whitespace
				if (string.IsNullOrWhiteSpace(Cronos.Version))
				{
					Log.Trace("Cronos version is empty or whitespace.");
					return false;
				}

				// Retrieve local version
				Cronos.LocalVersion = Assembly.GetEntryAssembly()?.GetName().Version;
				if (Cronos.LocalVersion == null)
				{
					Log.Trace("Failed to retrieve local version.");
					return false;
				}

				// Parse remote version
				if (!System.Version.TryParse(Cronos.Version, out var remoteVersion))
				{
					Log.Trace($"Invalid remote version format: {Cronos.Version}");
					return false;
				}

				// Assign Cronos.RemoteVersion
				Cronos.RemoteVersion = remoteVersion;

				// Return true if both versions exist
				return Cronos.Version != null;
			}
			catch (WebException webException)
			{
				Log.Trace($"Network issue in ExistsSurvey: {webException.Message}");
				return false;
			}
			catch (Exception ex)
			{
				Log.Trace($"Unexpected error in ExistsSurvey: {ex.Message}");
				return false;
			}

		}
	}
}
