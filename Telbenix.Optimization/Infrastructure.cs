using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;

namespace Telbenix.Optimization
{
    public static class Infrastructure
    {
        public static IServiceCollection Deploy(IServiceCollection serviceCollection)
            => serviceCollection
                .AddSingleton<IConfig, Config>()
                .AddSingleton<IStreamHandler, StreamHandler>();
    }

    public class Config : IConfig
    {
        public int BufferSize { get; set; } = 81920;
        public int MaxFileSizeInMemory { get; set; } = 50 * 1024 * 1024;
        public bool AlwaysInMemory { get; set; }
        public string TempFolderPath { get; set; } = Path.GetTempPath();
    }

    public class StreamHandler : IStreamHandler
    {
        private readonly IConfig _config;

        public StreamHandler(IConfig config)
        {
            _config = config;
        }

        public Stream CreateStream(long estimatedLength)
        {
            if (_config.AlwaysInMemory || estimatedLength <= _config.MaxFileSizeInMemory)
            {
                return new MemoryStream((int)Math.Max(0, estimatedLength));
            }

            return new FileStream(Path.Combine(_config.TempFolderPath, Path.GetRandomFileName()), FileMode.Create, FileAccess.ReadWrite, FileShare.None,
                _config.BufferSize, FileOptions.DeleteOnClose | FileOptions.Asynchronous);
        }
    }
}

namespace Telbenix.Optimization.Base64Converter
{
    public static class Infrastructure
    {
        public static IServiceCollection Deploy(IServiceCollection serviceCollection)
            => serviceCollection.AddSingleton<IBase64Converter, Base64Converter>();
    }

    public class Base64Converter : IBase64Converter
    {
        private readonly IStreamHandler _streamHandler;

        public Base64Converter(IStreamHandler streamHandler)
        {
            _streamHandler = streamHandler;
        }

        public Task<Stream> Decode(Stream base64, bool ignoreWhiteSpaces = false)
            => Transform(base64, new FromBase64Transform(ignoreWhiteSpaces
                ? FromBase64TransformMode.IgnoreWhiteSpaces
                : FromBase64TransformMode.DoNotIgnoreWhiteSpaces), base64.Length * 3 / 4);

        public Task<Stream> Decode(string base64)
            => Decode(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(base64 ?? string.Empty)));

        public Task<Stream> Encode(Stream data)
            => Transform(data, new ToBase64Transform(), (data.Length + 2) / 3 * 4);

        /// <summary>
        /// Reads the input from its start and leaves it open: the callers still read its length.
        /// </summary>
        private async Task<Stream> Transform(Stream input, ICryptoTransform transform, long length)
        {
            var output = _streamHandler.CreateStream(length);
            if (input.CanSeek)
            {
                input.Position = 0;
            }

            using (transform)
            await using (var cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write, true))
            {
                await input.CopyToAsync(cryptoStream);
            }

            output.Position = 0;
            return output;
        }
    }
}
