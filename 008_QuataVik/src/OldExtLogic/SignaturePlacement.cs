/*
 * Abstract base for one signature placement: page number, position and page size as float values,
 * and a content alignment. SignatureText can be set only from within the assembly.
 */
using System.Drawing;

namespace QuataVik.OldExtLogic;

public abstract class SignaturePlacement
{
    public int PageNumber { get; set; }
    public PointF Position { get; set; }
    public SizeF PageSize { get; set; }
    public ContentAlignment Alignment { get; set; }
    public string SignatureText { get; internal set; }
}
