using System.IO;

namespace Telbenix.Optimization.Abstractions
{
    /// <summary>
    /// Limits of the stream operations: chunk size, and the size up to which data is held in memory.
    /// </summary>
    public interface IConfig
    {
        int BufferSize { get; }
        int MaxFileSizeInMemory { get; }
        bool AlwaysInMemory { get; }
        /// <summary>Folder of the temporary files that hold data past MaxFileSizeInMemory.</summary>
        string TempFolderPath { get; }
    }

    public interface IStreamHandler
    {
        /// <summary>
        /// A writable, seekable stream for about <paramref name="estimatedLength"/> bytes: in memory up to
        /// <see cref="IConfig.MaxFileSizeInMemory"/>, a temporary file past it.
        /// </summary>
        Stream CreateStream(long estimatedLength);
    }
}

namespace Telbenix.Optimization.Base64Converter.Abstractions
{
    using System.Threading.Tasks;

    public interface IBase64Converter
    {
        /// <summary>Base64 text in <paramref name="base64"/> (read from its start) to the bytes it holds.</summary>
        Task<Stream> Decode(Stream base64, bool ignoreWhiteSpaces = false);

        /// <summary>Base64 text to the bytes it holds.</summary>
        Task<Stream> Decode(string base64);

        /// <summary>Bytes of <paramref name="data"/> (read from its start) to base64 text.</summary>
        Task<Stream> Encode(Stream data);
    }
}

namespace Telbenix.Optimization.JsonToStreamOperations.Abstractions
{
    using System;
    using System.Threading.Tasks;
    using Telbenix.Optimization.JsonToStreamOperations.Abstractions.Enums;

    public interface IJsonToStreamOperations
    {
        Task<T> DeserializeObject<T>(Stream jsonStream);
        Task<object> DeserializeObject(Stream jsonStream, Type inputType);
        Task<string> DeserializePropertyFromJson(Stream jsonStream, string propertyName);
        Task<Stream> SerializeObject<T>(T baseModel, JsonPropertyNamingPolicyTx propNamingPolicy = JsonPropertyNamingPolicyTx.Default);
        Task<Stream> SerializeObject(object baseModel, JsonPropertyNamingPolicyTx propNamingPolicy = JsonPropertyNamingPolicyTx.Default);
    }
}

namespace Telbenix.Optimization.JsonToStreamOperations.Abstractions.Enums
{
    public enum JsonPropertyNamingPolicyTx
    {
        Default,
        CamelCase
    }
}

namespace Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter
{
    using System;

    /// <summary>
    /// Marks a <see cref="Stream"/> property whose JSON string value is read and written as a stream.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class StreamConverterAttribute : Attribute
    {
    }
}
