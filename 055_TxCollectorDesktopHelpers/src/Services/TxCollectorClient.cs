using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TxCollector.Common.Errors;
using TxCollector.Common.Errors.Models;
using TxCollector.Desktop.Abstractions.Exceptions.Api;
using TxCollector.Desktop.Abstractions.Exceptions.Http;
using TxCollector.Desktop.Abstractions.Interfaces.Settings;
using TxCollector.Desktop.Abstractions.Services;
using ApiException = TxCollector.Desktop.Abstractions.Exceptions.Api.Base.ApiException;

namespace TxCollector.Desktop.Services
{
	/// <summary>
	/// HTTP client of the TxCollector API at <see cref="ITxCollectorDesktopSettings.ApiBaseAddress"/>,
	/// through the configured proxy. Error bodies of the API become the exceptions of
	/// TxCollector.Desktop.Abstractions.Exceptions.Api; a failing proxy becomes <see cref="ProxyException"/>.
	/// </summary>
	public class TxCollectorClient : ITxCollectorClient
	{
		private static readonly JsonSerializerOptions ErrorJsonOptions = new() { PropertyNameCaseInsensitive = true };

		private readonly ILogger<TxCollectorClient> _logger;
		private readonly HttpClient _httpClient;
		private readonly bool _useProxy;

		public TxCollectorClient(ITxCollectorDesktopSettings settings, ILogger<TxCollectorClient> logger)
		{
			_logger = logger;
			var handler = new HttpClientHandler();
			var proxySettings = settings.ProxySettings;
			_useProxy = !string.IsNullOrWhiteSpace(proxySettings?.Address);
			if (_useProxy)
			{
				handler.UseProxy = true;
				handler.Proxy = new WebProxy(proxySettings.Address)
				{
					Credentials = string.IsNullOrEmpty(proxySettings.Login)
						? null
						: new NetworkCredential(proxySettings.Login, proxySettings.Password)
				};
			}

			// A trailing slash keeps the base path when relative routes are joined to it.
			_httpClient = new HttpClient(handler) { BaseAddress = new Uri(settings.ApiBaseAddress.TrimEnd('/') + "/") };
		}

		public async Task<TOutput> SendGetAsync<TOutput>(string route, CancellationToken cancellationToken)
		{
			using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Get, route), cancellationToken);
			return await response.Content.ReadFromJsonAsync<TOutput>(cancellationToken);
		}

		public async Task SendPostAsync(string route, CancellationToken cancellationToken)
		{
			using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Post, route), cancellationToken);
		}

		public async Task<TOutput> SendPostAsync<TOutput>(string route, HttpContent httpContent, CancellationToken cancellationToken)
		{
			using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Post, route) { Content = httpContent }, cancellationToken);
			return await response.Content.ReadFromJsonAsync<TOutput>(cancellationToken);
		}

		public async Task SendPostWithFileContentAsync(string route, Stream stream, CancellationToken cancellationToken)
		{
			var content = new StreamContent(stream);
			using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Post, route) { Content = content }, cancellationToken);
		}

		public async Task SendPostWithJsonContentAsync<TInput>(string route, TInput input, CancellationToken cancellationToken) where TInput : class
		{
			using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Post, route) { Content = JsonContent.Create(input) }, cancellationToken);
		}

		public async Task<TOutput> SendPostWithJsonContentAsync<TInput, TOutput>(string route, TInput input, CancellationToken cancellationToken) where TInput : class
		{
			using var response = await SendAsync(new HttpRequestMessage(HttpMethod.Post, route) { Content = JsonContent.Create(input) }, cancellationToken);
			return await response.Content.ReadFromJsonAsync<TOutput>(cancellationToken);
		}

		public void Dispose() => _httpClient.Dispose();

		private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			HttpResponseMessage response;
			try
			{
				_logger.LogTrace($"TxCollector: {request.Method} {request.RequestUri}");
				response = await _httpClient.SendAsync(request, cancellationToken);
			}
			catch (HttpRequestException e) when (_useProxy)
			{
				throw new ProxyException("Не удалось отправить запрос через прокси-сервер", e);
			}
			finally
			{
				request.Dispose();
			}

			if (response.IsSuccessStatusCode)
				return response;

			using (response)
			{
				if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
					throw new ProxyException("Прокси-сервер отклонил авторизацию");

				var body = await response.Content.ReadAsStringAsync(cancellationToken);
				throw ReadApiError((int)response.StatusCode, body) ?? new HttpRequestException(
					$"TxCollector API ответил {(int)response.StatusCode}: {body}", null, response.StatusCode);
			}
		}

		/// <summary>
		/// Null when the body is not an API error body.
		/// </summary>
		private static Exception ReadApiError(int statusCode, string body)
		{
			InvalidModelInternalError error;
			try
			{
				error = JsonSerializer.Deserialize<InvalidModelInternalError>(body, ErrorJsonOptions);
			}
			catch (JsonException)
			{
				return null;
			}

			if (error is null || error.ErrorId == Guid.Empty)
				return null;

			return error.Error switch
			{
				TxCollectorErrors.NotNormalParamets => new NotNormalParamsException(error.ErrorText, statusCode, error),
				TxCollectorErrors.DataAlreadyExists => new DataAlreadyExistsException(statusCode, error),
				TxCollectorErrors.DiagNumNotFound => new DiagNumNotFoundException(statusCode, error),
				TxCollectorErrors.InvalidJson => new InvalidJsonException(statusCode, error),
				TxCollectorErrors.InvalidBind => new InvalidBindException(statusCode, error),
				TxCollectorErrors.InvalidFileName => new InvalidFileNameException(statusCode, error),
				TxCollectorErrors.RequestEntityToLarge => new RequestEntityTooLargeException(statusCode, error),
				TxCollectorErrors.ChunkMoreThanRequired => new ChunkMoreThanRequiredException(statusCode, error),
				TxCollectorErrors.UploadFileIdNotFound => new UploadFileIdNotFoundException(statusCode, error),
				TxCollectorErrors.NotAllChunkUpload => new NotAllChunkUploadException(statusCode, error),
				TxCollectorErrors.NotEqualSizesOfFile => new NotEqualSizesOfFileException(statusCode, error),
				TxCollectorErrors.FileNameConflict => new FileNameConflictException(statusCode, error),
				TxCollectorErrors.ChunkAlreadyUpload => new ChunkAlreadyUploadException(statusCode, error),
				_ => new ApiException(error.ErrorText, statusCode, error.ErrorId, error.Error)
			};
		}
	}
}
