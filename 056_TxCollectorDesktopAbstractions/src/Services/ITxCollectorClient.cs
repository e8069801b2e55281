/*
 * Client contract for GET and POST calls to routes, with overloads for no body, raw HttpContent, a
 * stream, or a typed input object, some of them returning a TOutput result; the client is
 * disposable.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TxCollector.Desktop.Abstractions.Services
{
	public interface ITxCollectorClient : IDisposable
	{
		Task<TOutput> SendGetAsync<TOutput>(string route, CancellationToken cancellationToken);
		Task SendPostAsync(string route, CancellationToken cancellationToken);
		Task<TOutput> SendPostAsync<TOutput>(string route, HttpContent httpContent, CancellationToken cancellationToken);
		Task SendPostWithFileContentAsync(string route, Stream stream, CancellationToken cancellationToken);
		/// <summary>
		/// The class constraint limits TInput to reference types.
		/// </summary>
		Task SendPostWithJsonContentAsync<TInput>(string route, TInput input, CancellationToken cancellationToken) where TInput : class;
		Task<TOutput> SendPostWithJsonContentAsync<TInput, TOutput>(string route, TInput input, CancellationToken cancellationToken) where TInput : class;
	}
}
