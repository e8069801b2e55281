/*
 * Converts objects to and from JSON and keeps properties marked with StreamConverterAttribute out
 * of in-memory JSON text once their data is large. Serializing writes the other properties with
 * System.Text.Json, removes the marked ones and appends each one's stream content as a JSON
 * string. Deserializing large input runs ParseProperty once per marked property over the same
 * seekable stream and copies that property's string value into a stream from the stream handler.
 * The last pass also builds CleanJson, the input without those values, which is deserialized and
 * then given the streams. One ParseInfo spans all passes, so the last pass can skip every range
 * recorded before it.
 */
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.Enums;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;
using Telbenix.Optimization.JsonToStreamOperations.JsonPropertyConverter;
using Telbenix.Optimization.JsonToStreamOperations.StringExtensions;

namespace Telbenix.Optimization.JsonToStreamOperations;

public class JsonToStreamOperationsManual : IJsonToStreamOperations
{
    private readonly IConfig _config;
    private readonly IStreamHandler _streamHandler;
    private readonly JsonSerializerOptions _serializeOptions;

    public JsonToStreamOperationsManual(IConfig config, IStreamHandler streamHandler)
    {
        _config = config;
        _streamHandler = streamHandler;
        // Built once and reused by every read and write. System.Text.Json options become read-only
        // after first use, which is why SerializeByType copies them for camel case instead of
        // changing them.
        _serializeOptions = new JsonSerializerOptions
        {
            DefaultBufferSize = _config.BufferSize,
            Converters =
            {
                new StreamValueConverter(_streamHandler),
            },
            AllowTrailingCommas = true
        };
    }

    /// <inheritdoc/>
    public async Task<T> DeserializeObject<T>(Stream jsonStream)
        => (T)await DeserializeByType(jsonStream, typeof(T));

    /// <inheritdoc/>
    public async Task<object> DeserializeObject(Stream jsonStream, Type inputType)
        => await DeserializeByType(jsonStream, inputType);

    private async Task<object> DeserializeByType(Stream jsonStream, Type inputType)
    {
        // Small input, or any input when AlwaysInMemory is set, is deserialized in one pass;
        // because of the ||, Length is not read when AlwaysInMemory is true.
        if (_config.AlwaysInMemory || jsonStream.Length <= _config.MaxFileSizeInMemory)
        {
            return SimpleParse(jsonStream, inputType);
        }

        // Only public properties carrying StreamConverterAttribute, inherited attributes included,
        // take the manual path; without any, large input still goes through the one-pass
        // deserializer.
        var jsonPropDataList = inputType
            .GetProperties()
            .Where(prop =>
                prop.GetCustomAttributes(true).Any(attr => attr is StreamConverterAttribute))
            .ToList();

        if (!jsonPropDataList.Any())
        {
            return SimpleParse(jsonStream, inputType);
        }

        return await ManualParse(jsonStream, inputType, jsonPropDataList);
    }

    /// <summary>
    /// Returns one property's string value as text without building the object. The value stream is
    /// sized at half of MaxFileSizeInMemory, and a fresh ParseInfo leaves ComposeCleanJson false,
    /// so no clean JSON is collected. If the property is not found, the value stream stays empty
    /// and an empty string is returned; the temporary stream is disposed once read.
    /// </summary>
    public async Task<string> DeserializePropertyFromJson(Stream jsonStream, string propertyName)
    {
        var parseInfo = new ParseInfo();
        await using var propertyDataStream = await ParseProperty(
            jsonStream,
            _config.MaxFileSizeInMemory >> 1,
            propertyName,
            parseInfo);
        using var reader = new StreamReader(propertyDataStream);
        return await reader.ReadToEndAsync();
    }

    /// <inheritdoc/>
    public async Task<Stream> SerializeObject<T>(T baseModel, JsonPropertyNamingPolicyTx propNamingPolicy = JsonPropertyNamingPolicyTx.Default)
        => await SerializeByType(baseModel, typeof(T), propNamingPolicy);

    /// <inheritdoc/>
    public async Task<Stream> SerializeObject(object baseModel, JsonPropertyNamingPolicyTx propNamingPolicy = JsonPropertyNamingPolicyTx.Default)
        => await SerializeByType(baseModel, baseModel.GetType(), propNamingPolicy);

    private async Task<Stream> SerializeByType(object baseModel, Type type, JsonPropertyNamingPolicyTx propNamingPolicy)
    {
        JsonSerializerOptions serializeOptions;
        // CamelCase works on a copy so the shared options stay untouched for every other call.
        switch (propNamingPolicy)
        {
            case JsonPropertyNamingPolicyTx.CamelCase:
                serializeOptions = new JsonSerializerOptions(_serializeOptions);
                serializeOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
                break;
            case JsonPropertyNamingPolicyTx.Default:
            default:
                serializeOptions = _serializeOptions;
                break;
        }

        // The names of these properties become the keys that are written here and searched for
        // when reading.
        var base64PropertyInfoList = type
            .GetProperties()
            .Where(prop =>
                prop.GetCustomAttributes(true).Any(attr => attr is StreamConverterAttribute))
            .ToList();

        // Nether model properties with base64 data nor large files
        if (!base64PropertyInfoList.Any())
        {
            // With no marked properties, the whole model is serialized to a string and returned as
            // UTF-8 bytes without a byte-order mark.
            var outputJson = JsonSerializer.Serialize(baseModel, serializeOptions);
            return new MemoryStream(new UTF8Encoding(false).GetBytes(outputJson));
        }

        // Every marked property must hold a Stream; null also fails this test, so the exception
        // comes before any change to the model.
        if (base64PropertyInfoList.Any(prop => prop.GetValue(baseModel) is not Stream))
        {
            throw new ArgumentException("Переданный ДТО содержит некорректное значение в свойстве с Base64 данными. Ожидается Stream");
        }

        var propertyStreamData = base64PropertyInfoList
            .Select(prop => new Tuple<PropertyInfo, Stream>(prop, (prop.GetValue(baseModel) as Stream)!))
            .ToList();
        // The sum of the stream lengths, not the JSON size, decides the path; it also sizes the
        // output stream created further down.
        var totalMemoryLength = propertyStreamData.Sum(x => x.Item2.Length);

        if (totalMemoryLength <= _config.MaxFileSizeInMemory)
        {
            // Below the limit, the marked streams are serialized together with the rest through
            // the configured options.
            var outputJson = JsonSerializer.Serialize(baseModel, serializeOptions);
            return new MemoryStream(new UTF8Encoding(false).GetBytes(outputJson));
        }

        // Nulling the marked properties on the passed model keeps their data out of the serialized
        // string; the caller's object still holds null in them after this method returns.
        foreach (var (propertyData, _) in propertyStreamData)
        {
            propertyData.SetValue(baseModel, null);
        }

        var baseJson = JsonSerializer.Serialize(baseModel, serializeOptions);

        // Json without large properties ready
        // Correcting json structure to append stream data
        foreach (var (propertyData, _) in propertyStreamData)
        {
            // Each "name":null pair is removed, and the form with a leading comma is preferred so
            // that no double comma remains. Example: {"Id":1,"File":null} becomes {"Id":1}. When
            // the property came first, only the bare pair matches, so {"File":null,"Id":1} becomes
            // {,"Id":1} and is then fixed to {"Id":1}.
            var nullableValueWithProperty = "\"" + GetPropertyNameTarget(propertyData, propNamingPolicy) + "\":null";
            var commaAndNullableValueWithProperty = ",\"" + GetPropertyNameTarget(propertyData, propNamingPolicy) + "\":null";
            if (baseJson.Contains(commaAndNullableValueWithProperty))
            {
                baseJson = baseJson.Replace(commaAndNullableValueWithProperty, string.Empty);
            }
            else if (baseJson.Contains(nullableValueWithProperty))
            {
                baseJson = baseJson.Replace(nullableValueWithProperty, string.Empty);
            }

            if (baseJson.StartsWith("{,"))
            {
                baseJson = baseJson.Replace("{,", "{");
            }
        }

        var count = 0;

        var stream = _streamHandler.CreateStream(totalMemoryLength);
        // The stripped JSON is written without its closing brace so the stream properties can be
        // appended inside the same object; {"Id":1} is written as {"Id":1.
        await stream.WriteAsync(new UTF8Encoding(false).GetBytes(baseJson.TrimEnd().TrimEnd('}')));
        foreach (var (propertyData, base64Content) in propertyStreamData)
        {
            // A comma goes before each appended property, except the first one when the object had
            // no other members, because {} was written as just {.
            if (baseJson != "{}" || count > 0)
            {
                await stream.WriteAsync(new UTF8Encoding(false).GetBytes(","));
            }

            // Each value is written as "name":"…" with the stream's bytes copied raw from position
            // 0 and no escaping, so the content must already be valid inside a JSON string, such
            // as base64. Example result: {"Id":1,"File":"QUJD"}.
            await stream.WriteAsync(
                new UTF8Encoding(false).GetBytes("\"" + GetPropertyNameTarget(propertyData, propNamingPolicy) + "\":\""));
            base64Content.Seek(0, SeekOrigin.Begin);
            await base64Content.CopyToAsync(stream);
            await stream.WriteAsync(new UTF8Encoding(false).GetBytes("\""));
            count++;
        }

        await stream.WriteAsync(new UTF8Encoding(false).GetBytes("}"));
        await stream.FlushAsync();
        // Rewound so the caller reads the whole result from the start.
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }

    private async Task<object> ManualParse(Stream jsonStream, Type inputType, List<PropertyInfo> propertyDataList)
    {
        // Maps each marked property to the value stream from its own pass.
        var propertyBase64StreamData = new Dictionary<PropertyInfo, Stream>();
        var parseInfo = new ParseInfo();
        for (var i = 0; i < propertyDataList.Count; i++)
        {
            var propertyData = propertyDataList[i];
            // Clean JSON is collected only in the final pass, when the ranges of all earlier
            // properties are already in PropertyIndexData and can be cut out.
            parseInfo.ComposeCleanJson = i == propertyDataList.Count - 1;

            // Names are resolved with the default policy, so the input must use the
            // JsonPropertyName value or the CLR name, matched case-insensitively. Each pass reads
            // the whole stream and rewinds it at the end, so the stream must be seekable.
            propertyBase64StreamData.Add(
                propertyData,
                await ParseProperty(jsonStream, jsonStream.Length, GetPropertyNameTarget(propertyData, JsonPropertyNamingPolicyTx.Default), parseInfo));
        }

        // CleanJson lacks the key and value of every marked property; those properties are
        // assigned the streams afterwards.
        var resultValue = JsonSerializer.Deserialize(
            parseInfo.CleanJson,
            inputType,
            _serializeOptions);

        if (resultValue is null)
        {
            throw new InvalidOperationException("Error occurred while parsing clean json.");
        }

        foreach (var (prop, stream) in propertyBase64StreamData)
        {
            // A read-only marked property fails only here, after the whole input has been parsed.
            if (!prop.CanWrite)
            {
                throw new ArgumentException(
                    $"Не удалось установить значение свойства с потоком данных: Свойство {prop.Name} не поддерживает запись.");
            }

            prop.SetValue(resultValue, stream);
        }

        return resultValue;
    }

    /// <summary>
    ///     Find property and save it's data using <see cref="Stream" /> in memory.
    /// </summary>
    /// <param name="jsonStream">Json to find property in.</param>
    /// <param name="streamLength">Length of jsonStream or estimated length. Used in SetLength of <see cref="Stream"/>.</param>
    /// <param name="propertyName">Property to find in json.</param>
    /// <param name="parseInfo">Property to return information about parse process.</param>
    /// <returns><see cref="Stream" /> based on consecutive file chunks.</returns>
    private async Task<Stream> ParseProperty(
        Stream jsonStream,
        long streamLength,
        string propertyName,
        ParseInfo parseInfo)
    {
        var bufferSize = _config.BufferSize;
        var buffer = new char[bufferSize];
        // tornPropertyPartial holds the text after the last quote of the previous chunk that may
        // begin the name, and tornPropertyDetected says the next chunk must be checked for the
        // rest of it; propertyStarted and propertyEnded track whether the value is being copied or
        // is already closed.
        var tornPropertyDetected = false;
        var tornPropertyPartial = string.Empty;
        var propertyStarted = false;
        var propertyEnded = false;
        // Chunk counter. Absolute positions are iteration × BufferSize plus the local index, which
        // counts every chunk as BufferSize characters.
        var iteration = 0;
        // Carries an escape sequence split across chunks from one iteration to the next.
        var escapeFormatInfo = new EscapeFormatInfo();

        var base64DataStream = _streamHandler.CreateStream(streamLength);

        // leaveOpen is true for both reader and writer, so disposing them leaves jsonStream and
        // the value stream usable.
        using var reader = new StreamReader(jsonStream, new UTF8Encoding(false), true, bufferSize, true);
        await using var writer = new StreamWriter(base64DataStream, new UTF8Encoding(false), bufferSize, true);

        while (true)
        {
            var charsCount = await reader.ReadAsync(buffer);
            if (charsCount == 0)
            {
                break;
            }

            var bufferStr = new string(buffer[..charsCount]);

            // Only the three escapes in FormatExtensions are turned into characters before
            // searching; an escape cut at the chunk end is held back and put in front of the next
            // chunk.
            escapeFormatInfo = bufferStr.UnescapeUnicodeCharacters(escapeFormatInfo);
            bufferStr = escapeFormatInfo.CleanStr;

            // After the value is closed, the rest of the input only feeds CleanJson.
            if (propertyEnded)
            {
                WriteToCleanJson(bufferStr, 0, bufferStr.Length, iteration, parseInfo);
            }
            else if (propertyStarted)
            {
                // The value continues from an earlier chunk. propertyOffset is kept before the
                // reset so positions still line up with the unsliced chunkStr, where the quote
                // found in the sliced string sits at firstQuoteIndex + propertyOffset.
                var propertyOffset = parseInfo.PropertyOffset;
                var chunkStr = bufferStr;
                if (parseInfo.PropertyOffset > 0)
                {
                    bufferStr = bufferStr[parseInfo.PropertyOffset..];
                    parseInfo.PropertyOffset = 0;
                }

                // The first unescaped quote closes the value; without one, the whole chunk is
                // value data.
                var firstQuoteIndex = bufferStr.NonEscapedIndexOf('"');

                await writer.WriteAsync(
                    bufferStr.NonEscapedIndexOf('"') < 0 ? bufferStr : bufferStr[..firstQuoteIndex]);
                if (firstQuoteIndex >= 0)
                {
                    // End is the absolute index just past the closing quote; WriteToCleanJson uses
                    // it to skip the pair.
                    parseInfo.PropertyIndexData.Last().End = firstQuoteIndex + propertyOffset + iteration * bufferSize + 1; //To exclude final quote
                    propertyEnded = true;
                    WriteToCleanJson(chunkStr, firstQuoteIndex + propertyOffset + 1, chunkStr.Length, iteration, parseInfo);
                }
            }
            else
            {
                // The quoted name is searched case-insensitively within the chunk. Start records
                // the absolute index of the name's opening quote, so the key and value are cut
                // from CleanJson together.
                var indexOfProperty = bufferStr.IndexOf("\"" + propertyName + "\"", StringComparison.InvariantCultureIgnoreCase);

                if (indexOfProperty >= 0)
                {
                    propertyStarted = true;

                    parseInfo.PropertyIndexData.Add(new PropertyAbsoluteIndexData
                    {
                        Start = indexOfProperty + iteration * bufferSize
                    });
                    WriteToCleanJson(bufferStr, 0, indexOfProperty, iteration, parseInfo);

                    // Example: a chunk of 10 characters ending with "Data": has indexOfProperty 3,
                    // so offset = 3 + 2 + 4 + 1 = 10, the chunk length. PropertyOffset becomes 1,
                    // and the next chunk's first character, the value's opening quote when nothing
                    // lies between, is skipped.
                    var offset = indexOfProperty + 2 + propertyName.Length + 1; // 2 quotation marks + property name + colon

                    if (offset >= bufferStr.Length)
                    {
                        parseInfo.PropertyOffset = offset - bufferStr.Length + 1;
                    }
                    else
                    {
                        // The colon lies inside this chunk. WritePartial finds the opening quote
                        // after offset and copies the value, closing it now if its end quote is
                        // also here.
                        propertyEnded = await WritePartial(bufferStr, offset, iteration, parseInfo, writer);
                    }
                }
                else if (tornPropertyDetected)
                {
                    // Checks whether this chunk finishes the name begun at the end of the previous
                    // chunk; quotedStr is the text before the first unescaped quote.
                    var firstQuoteIndex = bufferStr.NonEscapedIndexOf('"');
                    var quotedStr = firstQuoteIndex > 0 ? bufferStr[..firstQuoteIndex] : string.Empty;

                    if (firstQuoteIndex < 0)
                    {
                        //If attempt to detect property name ultra failed
                        WriteToCleanJson(bufferStr, 0, bufferStr.Length, iteration, parseInfo);
                        tornPropertyDetected = false;
                        tornPropertyPartial = string.Empty;
                    }
                    else if (string.IsNullOrEmpty(tornPropertyPartial) &&
                                    propertyName.Equals(quotedStr, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The previous chunk ended on a quote and this chunk starts with the name.
                        // Start points back into that chunk: in iteration 1 with BufferSize 10,
                        // name Data and the quote at 4, it is 4 − 4 − 1 + 10 = 9. That trailing
                        // quote belongs to the key, so it is trimmed from CleanJson.
                        propertyStarted = true;

                        parseInfo.PropertyIndexData.Add(new PropertyAbsoluteIndexData
                        {
                            Start = firstQuoteIndex - propertyName.Length - 1 + iteration * bufferSize
                        });

                        if (parseInfo.ComposeCleanJson)
                        {
                            parseInfo.CleanJson = parseInfo.CleanJson.TrimEnd('"');
                        }

                        // offset points after the key's closing quote; WritePartial passes the
                        // colon by searching for the value's opening quote.
                        var offset = firstQuoteIndex + 1; // One quotation mark
                        propertyEnded = await WritePartial(bufferStr, offset, iteration, parseInfo, writer);
                    }
                    else if (propertyName.Equals(tornPropertyPartial + quotedStr, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The name was split, so tornPropertyPartial plus quotedStr spell it. With
                        // Da + ta and the quote at 2 in iteration 1, Start = 2 − 4 − 1 + 10 = 7.
                        // CleanJson is cut back to its last unescaped quote to drop the partial
                        // key.
                        propertyStarted = true;

                        parseInfo.PropertyIndexData.Add(new PropertyAbsoluteIndexData
                        {
                            Start = firstQuoteIndex - propertyName.Length - 1 + iteration * bufferSize
                        });

                        if (parseInfo.ComposeCleanJson)
                        {
                            var lastNonEscapedQuote = parseInfo.CleanJson.LastNonEscapedIndexOf('"');
                            parseInfo.CleanJson = parseInfo.CleanJson[..lastNonEscapedQuote];
                        }

                        var offset = firstQuoteIndex + 1; // One quotation mark
                        propertyEnded = await WritePartial(bufferStr, offset, iteration, parseInfo, writer);
                    }
                    else
                    {
                        // The name did not continue here, so this chunk may itself end with a new
                        // partial.
                        KeepTornPropertyPartial(bufferStr);
                    }
                }
                else
                {
                    KeepTornPropertyPartial(bufferStr);
                }
            }

            iteration++;
        }

        // Both streams are rewound: the value stream for the caller, and the input for the next
        // pass of ManualParse.
        await writer.FlushAsync();
        base64DataStream.Seek(0, SeekOrigin.Begin);
        jsonStream.Seek(0, SeekOrigin.Begin);

        return base64DataStream;

        // A chunk in which the property does not start goes to CleanJson whole.
        void KeepTornPropertyPartial(string bufferStr)
        {
            // The text after the last unescaped quote is kept as a possible start of the name;
            // with no quote at all, the whole chunk is kept. The next chunk is checked when that
            // text is empty, meaning the chunk ended on a quote, or when it is a prefix of the
            // name.
            var lastQuoteIndex = bufferStr.LastNonEscapedIndexOf('"');
            tornPropertyPartial = lastQuoteIndex != bufferStr.Length - 1 ? bufferStr[(lastQuoteIndex + 1)..] : string.Empty;
            WriteToCleanJson(bufferStr, 0, bufferStr.Length, iteration, parseInfo);

            tornPropertyDetected = string.IsNullOrEmpty(tornPropertyPartial) ||
                        propertyName.StartsWith(tornPropertyPartial, StringComparison.InvariantCultureIgnoreCase);
        }
    }

    private async Task<bool> WritePartial(
        string buffer,
        int offset,
        int iteration,
        ParseInfo parseInfo,
        StreamWriter writer)
    {
        // The first search finds the value's opening quote after offset, so offset may point
        // before the colon; start is the index just after that quote in buffer.
        var localBufferStr = buffer[offset..];
        var start = localBufferStr.NonEscapedIndexOf('"') + offset + 1; //To avoid quotation mark

        var localBufferData = buffer[start..];
        var base64PropertyDataQuoteIndex = localBufferData.NonEscapedIndexOf('"');

        // If no closing quote is in this chunk, the whole rest is value data and the read
        // continues into the next chunk. The value 0 means an empty string, which ends the value
        // at once.
        if (base64PropertyDataQuoteIndex < 0)
        {
            await writer.WriteAsync(localBufferData);
            return false;
        }

        // Example: for buffer {"Data":"QUJD","Id":1} in iteration 0 with offset 8, start is 9 and
        // the closing quote is at 4. QUJD is written, CleanJson gets ,"Id":1} and End = 4 + 9 + 0
        // + 1 = 14.
        await writer.WriteAsync(localBufferData[..base64PropertyDataQuoteIndex]);
        WriteToCleanJson(buffer, start + base64PropertyDataQuoteIndex + 1, buffer.Length, iteration, parseInfo);
        parseInfo.PropertyIndexData.Last().End =
            base64PropertyDataQuoteIndex + start + iteration * _config.BufferSize + 1; //To exclude closing quote char

        return true;
    }

    /// <summary>
    /// Appends the local range [startIndexLocal, endIndexLocal) of a chunk to CleanJson, but only
    /// in the composing pass, and trims off any part inside a recorded property range.
    /// </summary>
    private void WriteToCleanJson(string buffer, int startIndexLocal, int endIndexLocal, int iteration, ParseInfo parseInfo)
    {
        if (!parseInfo.ComposeCleanJson)
        {
            return;
        }

        if (!parseInfo.PropertyIndexData.Any())
        {
            parseInfo.CleanJson += buffer[startIndexLocal..endIndexLocal];
            return;
        }

        var bufferSize = _config.BufferSize;
        long startIndexGlobal = startIndexLocal + iteration * bufferSize;
        long endIndexGlobal = endIndexLocal + iteration * bufferSize;

        // A start inside a range moves to that range's End, and an end inside a range moves to its
        // Start. In the example above, the slice from 14 meets range 1..14 and stays at 14, so
        // ,"Id":1} is kept.
        foreach (var absoluteIndices in parseInfo.PropertyIndexData)
        {
            if (startIndexGlobal >= absoluteIndices.Start && startIndexGlobal <= absoluteIndices.End)
            {
                startIndexGlobal = absoluteIndices.End;
            }

            if (endIndexGlobal <= absoluteIndices.End && endIndexGlobal >= absoluteIndices.Start)
            {
                endIndexGlobal = absoluteIndices.Start;
            }
        }

        // Nothing is appended when the slice lies wholly inside a range.
        if (startIndexGlobal > endIndexGlobal)
        {
            return;
        }

        startIndexLocal = (int)(startIndexGlobal - iteration * bufferSize);
        endIndexLocal = (int)(endIndexGlobal - iteration * bufferSize);

        var bufferJsonData = buffer[startIndexLocal..endIndexLocal];

        var bufferTrimmedStart = bufferJsonData.TrimStart();
        var cleanJsonTrimmedEnd = parseInfo.CleanJson.TrimEnd();

        // A leading comma is dropped when CleanJson already ends with , or {, as happens after a
        // removed pair; { plus ,"Id":1} gives {"Id":1}.
        if (bufferTrimmedStart.StartsWith(','))
        {
            if (cleanJsonTrimmedEnd.EndsWith(',') || cleanJsonTrimmedEnd.EndsWith('{'))
            {
                bufferJsonData = bufferTrimmedStart[1..];
            }
        }

        parseInfo.CleanJson += bufferJsonData;
    }

    /// <summary>
    /// A JsonPropertyName value takes precedence over the naming policy.
    /// </summary>
    private string GetPropertyNameTarget(PropertyInfo propInfo, JsonPropertyNamingPolicyTx namingPolicyTx)
        => GetPropertyNameByJattr(propInfo) ?? GetPropertyNameWithPolicy(propInfo.Name, namingPolicyTx);

    private string? GetPropertyNameByJattr(PropertyInfo propInfo)
        => propInfo
            .GetCustomAttributes()
            .SingleOrDefault(att =>
                att is JsonPropertyNameAttribute)
        is JsonPropertyNameAttribute { Name: not null } jsonPropNameAttr
            ? jsonPropNameAttr.Name
            : null;

    /// <summary>
    /// CamelCase lowercases only the first character, so FileData becomes fileData.
    /// </summary>
    private string GetPropertyNameWithPolicy(string name, JsonPropertyNamingPolicyTx namingPolicyTx)
    {
        return namingPolicyTx switch
        {
            JsonPropertyNamingPolicyTx.Default => name,
            JsonPropertyNamingPolicyTx.CamelCase => name[..1].ToLower() + name[1..],
            _ => name
        };
    }

    /// <summary>
    /// A JSON null deserializes to null, which is turned into an ArgumentNullException.
    /// </summary>
    private object SimpleParse(Stream fileStream, Type inputType)
        => JsonSerializer.Deserialize(fileStream, inputType, _serializeOptions)
           ?? throw new ArgumentNullException(nameof(inputType), "Произошла ошибка при десериализации по базовому алгоритму.");
}
