using System.Text;
using Telbenix.Optimization;
using Telbenix.Optimization.JsonToStreamOperations;
using MrSignInput = Processor.Interfaces.DTO.Sign.MrSign.InputDto;
using SignFormat = Processor.Interfaces.DTO.Sign.Common.SignFormat;
using VerifyAttachedInput = Processor.Interfaces.DTO.Sign.CheckSign.VerifySignatureAttachedPkcs7.InputDto;

namespace AgentProcessor.Tests;

public class JsonToStreamTests
{
    private static JsonToStreamOperationsManual Make(Config config) => new(config, new StreamHandler(config));

    private static MemoryStream Json(string json) => new(Encoding.UTF8.GetBytes(json));

    [Fact]
    public async Task LargeStreamPropertyIsCutOutInChunksAndTheRestParsed()
    {
        var config = new Config { BufferSize = 16, MaxFileSizeInMemory = 32 };
        var content = Convert.ToBase64String(Enumerable.Range(0, 200).Select(i => (byte)i).ToArray());
        var escaped = content.Replace("+", "\\u002B").Replace("/", "\\u002F");
        var json = $"{{\"MethodName\":\"MrSign\",\"content\":\"{escaped}\",\"cert_thumb\":\"AB12\",\"sign_format\":\"Ds\"}}";

        var dto = await Make(config).DeserializeObject<MrSignInput>(Json(json));

        Assert.Equal("MrSign", dto.MethodName);
        Assert.Equal("AB12", dto.CertThumb);
        Assert.Equal(SignFormat.Ds, dto.SignFormat);
        Assert.Equal(content, new StreamReader(dto.Content).ReadToEnd());
    }

    [Fact]
    public async Task MethodNameIsReadAloneAndTheStreamRewound()
    {
        var input = Json("{\"content\":\"QUJD\",\"MethodName\":\"GetVersion\"}");

        var name = await Make(new Config()).DeserializePropertyFromJson(input, "MethodName");

        Assert.Equal("GetVersion", name);
        Assert.Equal(0, input.Position);
    }

    [Fact]
    public async Task LargeStreamPropertyIsWrittenAfterTheOtherMembers()
    {
        var config = new Config { BufferSize = 16, MaxFileSizeInMemory = 8 };
        var dto = new MrSignInput { MethodName = "MrSign", Content = Json("QUJDREVGR0hJSktM"), SignFormat = SignFormat.Cades_Bes };

        var output = await Make(config).SerializeObject(dto);
        var back = await Make(new Config()).DeserializeObject<MrSignInput>(output);

        Assert.Equal("QUJDREVGR0hJSktM", new StreamReader(back.Content).ReadToEnd());
        Assert.Equal(SignFormat.Cades_Bes, back.SignFormat);
    }

    [Fact]
    public async Task StreamPropertyWhoseNameEndsAChunkIsCutOutWhole()
    {
        // "contentB64" ends the third chunk of 27 characters; its colon and value follow in the next.
        var config = new Config { BufferSize = 27, MaxFileSizeInMemory = 8 };
        var json = "{\"MethodName\":\"VerifySignatureAttachedPkcs7\",\"signContentB64\":\"QUJD\",\"contentB64\":\"RUZHSElK\"}";

        var dto = await Make(config).DeserializeObject<VerifyAttachedInput>(Json(json));

        Assert.Equal("RUZHSElK", new StreamReader(dto.ContentB64).ReadToEnd());
        Assert.Equal("QUJD", new StreamReader(dto.SignContentB64).ReadToEnd());
    }

    [Fact]
    public async Task EmptyStreamPropertyEndsAtItsClosingQuote()
    {
        var json = "{\"MethodName\":\"VerifySignatureAttachedPkcs7\",\"contentB64\":\"\",\"signContentB64\":\"QUJD\"}";

        var dto = await Make(new Config { MaxFileSizeInMemory = 8 }).DeserializeObject<VerifyAttachedInput>(Json(json));

        Assert.Equal("", new StreamReader(dto.ContentB64).ReadToEnd());
        Assert.Equal("QUJD", new StreamReader(dto.SignContentB64).ReadToEnd());
    }
}
