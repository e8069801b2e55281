using System.IO;
using System.Net.Http;

namespace TA.OS.AutoImport.Api;

/// <summary>
/// Stream content of an upload that can leave its stream open when the request is disposed (the
/// caller that opened the file closes it).
/// </summary>
public class StreamContentTx : StreamContent
{
    private readonly bool _leaveOpen;

    public StreamContentTx(Stream content, bool leaveOpen) : base(content)
    {
        _leaveOpen = leaveOpen;
    }

    protected override void Dispose(bool disposing)
    {
        if (!_leaveOpen)
        {
            base.Dispose(disposing);
        }
    }
}
