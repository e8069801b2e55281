using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using BelsaNia.Interfaces.SystemInfo;
using Helpers.Business;
using Helpers.Encryption;
using Helpers.Exceptions;
using Helpers.FileSystem;
using Helpers.Network;
using Helpers.ProcessSup;
using Helpers.Serializations;
using Helpers.StreamOperations;
using Helpers.Strings;
using Helpers.SystemInfo;
using Helpers.UnixTerminal;
using Microsoft.Extensions.Logging.Abstractions;
using TA.Constants.Ports;

namespace AgentBase.Tests;

public class HelpersJobsTests
{
    public class Sample
    {
        public string Name { get; set; } = "";
        public int Count { get; set; }
    }

    [Fact]
    public void ShellCommandGivesTrimmedOutputAndExitCode()
    {
        TerminalOutput result = TerminalAdapter.GetCommandResultTrimmed("echo '  hello  '; echo ' oops ' >&2; exit 3");

        Assert.Equal("hello", result.StdOut);
        Assert.Equal("oops", result.StdErr);
        Assert.Equal(3, result.ExitCode);
    }

    [Fact]
    public void ProcessRunnerPreparesAProcessWithReadableErrors()
    {
        using var process = ProcessRunner.CreateProcessFor("bash", "-c \"echo bad >&2; exit 2\"");
        process.Start();
        string error = process.StandardError.ReadToEnd();
        process.WaitForExit();

        Assert.Equal(2, process.ExitCode);
        Assert.Equal("bad", error.Trim());
    }

    [Fact]
    public void JsonRoundTrip()
    {
        string json = new Sample { Name = "Орг", Count = 5 }.JsonSerialize(true);
        Sample back = json.JsonDeserialize<Sample>();

        Assert.Contains(Environment.NewLine, json);
        Assert.Equal("Орг", back.Name);
        Assert.Equal(5, back.Count);

        using var stream = new MemoryStream();
        SerializationHelpers.JsonSerializeStream(new Sample { Name = "s" }, stream);
        stream.Position = 0;
        Assert.Equal("s", StreamHelper.GetStringFromStream(stream).JsonDeserialize<Sample>().Name);
    }

    [Fact]
    public void PasswordEncryptionRoundTrip()
    {
        string first = PasswordEncryptor.Encrypt("пароль-123");
        string second = PasswordEncryptor.Encrypt("пароль-123");

        Assert.DoesNotContain("пароль", first);
        Assert.NotEqual(first, second);
        Assert.Equal("пароль-123", PasswordEncryptor.Decrypt(first));
        Assert.Equal("пароль-123", PasswordEncryptor.Decrypt(second));
        Assert.Null(PasswordEncryptor.Decrypt(PasswordEncryptor.Encrypt(null)));
    }

    [Fact]
    public void VersionParseAndCompare()
    {
        var current = AgentVersion.Parse("2.3.4.10");

        Assert.True(current > AgentVersion.Parse("2.3.4.9"));
        Assert.True(current < AgentVersion.Parse("2.4.0"));
        Assert.Equal(AgentVersion.Parse("2.3.4-10"), current);
        Assert.Equal("2.2.9.0", (current - 5).ToString());
        Assert.Throws<ArgumentException>(() => current - 200);
    }

    [Fact]
    public void OsDetectionMatchesTheRuntime()
    {
        Assert.Equal(OperatingSystem.IsLinux(), OsTypeHelper.IsLinux());
        Assert.Equal(OperatingSystem.IsWindows(), OsTypeHelper.IsWindows());
        Assert.True(SupportPlatform.All.IsOsSupport());
        Assert.Equal(OperatingSystem.IsLinux(), SupportPlatform.Linux.IsOsSupport());
        Assert.Equal(OperatingSystem.IsWindows(), SupportPlatform.Windows.IsOsSupport());
    }

    [Fact]
    public void OnlyOneApplicationHoldsTheLock()
    {
        string lockPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "agent.lock");
        using var first = new ApplicationLocker(lockPath);
        using var second = new ApplicationLocker(lockPath);

        Assert.True(first.Lock());
        Assert.False(second.Lock());
        first.UnLock();
        Assert.True(second.Lock());
        Assert.False(first.Lock());
    }

    [Fact]
    public void PortIsReportedTakenWhileSomethingListens()
    {
        int port = TcpPortHelper.GetRandomPortNumber();
        Assert.True(TcpPortHelper.CheckPortIsAvailable(port));

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        try
        {
            Assert.False(TcpPortHelper.CheckPortIsAvailable(TcpPortHelper.GetRandomPortNumber(), port));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void UnsetTerminalPortsAreFreeSoNoMasterAgentIsSeen()
    {
        Assert.NotEqual(TerminalDefaultPorts.DefaultHttpPort, TerminalDefaultPorts.DefaultHttpsPort);
        Assert.True(TcpPortHelper.CheckPortIsAvailable(TerminalDefaultPorts.DefaultHttpPort, TerminalDefaultPorts.DefaultHttpsPort));
    }

    [Theory]
    [InlineData(HttpStatusCode.OK, false, true, false, false)]
    [InlineData(HttpStatusCode.Unauthorized, true, false, true, false)]
    [InlineData(HttpStatusCode.NotFound, false, false, true, false)]
    [InlineData(HttpStatusCode.BadGateway, false, false, false, true)]
    [InlineData(HttpStatusCode.Redirect, false, false, false, false)]
    public void StatusCodesFallIntoTheirGroups(HttpStatusCode code, bool auth, bool good, bool client, bool server)
    {
        Assert.Equal(auth, code.IsAuthError());
        Assert.Equal(good, code.IsGoodHttpCode());
        Assert.Equal(client, code.IsClientError());
        Assert.Equal(server, code.IsServerError());
    }

    [Fact]
    public void PathsOfOneFolderNormalizeAlike()
    {
        string dir = Path.Combine(Path.GetTempPath(), "a");
        Assert.Equal(dir.NormalizePath(), (Path.Combine(dir, "b", "..") + Path.DirectorySeparatorChar).NormalizePath());
        Assert.Equal("ab", "a\r\nb".RemoveNewLine());
    }

    [Fact]
    public void Base64TextRoundTrip()
    {
        string encoded = "Контейнер 1".ConvertToBase64();

        Assert.True(encoded.IsBase64());
        Assert.False("not base64!".IsBase64());
        Assert.Equal("Контейнер 1", encoded.ConvertFromBase64());
    }

    [Fact]
    public void DirectoryArchiveSkipsExcludedFolders()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "a.log"), "A");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "sub", "b.log"), "B");
        Directory.CreateDirectory(Path.Combine(dir, "skip"));
        File.WriteAllText(Path.Combine(dir, "skip", "c.log"), "C");

        using var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            archive.CreateEntryFromDirectory(new DirectoryInfo(dir), "", new[] { "skip" });
        }
        stream.Position = 0;
        using var read = new ZipArchive(stream);

        Assert.Equal(new[] { "a.log", "sub/b.log" }, read.Entries.Select(e => e.FullName).OrderBy(n => n));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void StreamIsArchivedAsOneEntry()
    {
        string zipPath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "request.zip");
        using (var data = new MemoryStream("{\"a\":1}"u8.ToArray()))
        {
            data.ArchiveFile(zipPath, "request.json");
        }

        using var zip = ZipFile.OpenRead(zipPath);
        using var reader = new StreamReader(zip.GetEntry("request.json")!.Open());
        Assert.Equal("{\"a\":1}", reader.ReadToEnd());
    }

    [Fact]
    public void InnerExceptionMessagesAreJoined()
    {
        var ex = new Exception("outer", new InvalidOperationException("middle", new IOException("inner")));

        Assert.Equal("outer ---> middle ---> inner", ExceptionHelper.GetAllInnerExceptionMessage(ex));
    }

    [Fact]
    public void CallWrapperTurnsAFailureIntoDefault()
    {
        var wrapper = new CallWrapper(NullLogger<CallWrapper>.Instance);

        Assert.Equal(7, wrapper.WrapCall(() => 7));
        Assert.Null(wrapper.WrapCall<string>(() => throw new InvalidOperationException()));
    }

    [Fact]
    public void MissingPairFromDictionaryIsEmpty()
    {
        var map = new Dictionary<string, string> { ["/a"] = "x" };

        Assert.True(map.FirstOrDefault(p => p.Value == "y").IsEmpty());
        Assert.False(map.FirstOrDefault(p => p.Value == "x").IsEmpty());
    }

    [Fact]
    public void EmptyOrMissingInputStreamIsBad()
    {
        Assert.True(((Stream)null!).IsBadInputStream());
        Assert.True(new MemoryStream().IsBadInputStream());
        Assert.False(new MemoryStream(new byte[] { 1 }).IsBadInputStream());
    }

    [Fact]
    public void DirectoryWritabilityIsProbed()
    {
        var assistant = new FileSystemAssistant(NullLogger<FileSystemAssistant>.Instance);
        string dir = Directory.CreateTempSubdirectory().FullName;
        string missing = Path.Combine(dir, "missing");

        Assert.True(assistant.IsDirectoryWritable(dir));
        Assert.True(assistant.IsDirectoryCanCreateNew(dir));
        Assert.Empty(Directory.EnumerateFileSystemEntries(dir));
        Assert.False(assistant.IsDirectoryWritable(missing));
        Assert.ThrowsAny<IOException>(() => assistant.IsDirectoryWritable(missing, true));
        Assert.True(assistant.TryDeleteDirectory(dir));
        Assert.False(Directory.Exists(dir));
    }
}
