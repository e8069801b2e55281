/*
 * Maps a tag's origin corner to the rotation printing starts from: LeadingLeft and TrailingRight
 * give BottomUp, and every other corner gives Normal.
 */
namespace BrisaLio.TPS.Common.Configuration
{
	public static class TagOriginCornerHelper
	{
		public static Rotation GetBaseRotation(this TagOriginCorner originCorner)
		{
			switch (originCorner)
			{
				case TagOriginCorner.LeadingLeft:
				case TagOriginCorner.TrailingRight:
					return Rotation.BottomUp;

				default:
					return Rotation.Normal;
			}
		}
	}
}
