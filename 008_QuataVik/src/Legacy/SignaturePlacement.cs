/*
 * Describes where a signature goes: the page, position and page size, alignment and optional text.
 */
namespace QuataVik.Legacy
{
#nullable enable
	public class SignaturePlacement
	{
		public int PageNumber					{ get; set; }
		public System.Drawing.PointF Position	{ get; set; }
		public System.Drawing.SizeF PageSize	{ get; set; }
		public ContentAlignment Alignment		{ get; set; }
		public string?	SignatureText			{ get; internal set; }
	}
#nullable disable
}
