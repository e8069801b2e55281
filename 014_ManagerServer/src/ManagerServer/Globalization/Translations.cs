/*
 * Holds a static table of per-language integer statistics keyed by culture code, with no lookup
 * logic of its own. Each entry pairs a code in Item1 with a five-element array in Item2. A code is
 * either a two-letter name such as "de" or a region-qualified one such as "zh-CN". The 72 entries
 * are sorted by code, so "en-GB" precedes "en-US" and the three "zh" variants close the list.
 * Several codes here, such as "sv", "ja" and "en-GB", have no case in Strings.Yesterday.
 */
using System;

namespace ManagerServer.Globalization {
	/// <summary>
	/// Only the Stats field is declared, so finding a code means scanning the array. No dictionary
	/// or helper sits in front of the raw tuples. Entries are positional, so any code that indexes
	/// Item2 relies on the element order being the same in every row.
	/// </summary>
	static class TranslationProgress {
		/// <summary>
		/// In every row the first element is 542 and the second is 0, and the last three elements
		/// always add up to the first: "fr" has 457 + 85 + 0 = 542 and "lt" has 305 + 228 + 9 =
		/// 542. Rows such as "de", "nl" and "ta" put all 542 in the third element, while "ca",
		/// "ht", "my", "si", "so" and "zh-HK" put all 542 in the fourth. The field is not readonly,
		/// so any code in the assembly can replace the array, and its tuples' inner arrays stay
		/// writable too.
		/// </summary>
		internal static Tuple<string, int[]>[] Stats = new Tuple<string, int[]>[] {
			new Tuple<string, int[]>(@"af", new int[] { 542, 0, 46, 496, 0 }),
			new Tuple<string, int[]>(@"ar", new int[] { 542, 0, 434, 107, 1 }),
			new Tuple<string, int[]>(@"az", new int[] { 542, 0, 154, 382, 6 }),
			new Tuple<string, int[]>(@"be", new int[] { 542, 0, 177, 364, 1 }),
			new Tuple<string, int[]>(@"bg", new int[] { 542, 0, 274, 268, 0 }),
			new Tuple<string, int[]>(@"bn", new int[] { 542, 0, 135, 407, 0 }),
			new Tuple<string, int[]>(@"bo", new int[] { 542, 0, 8, 534, 0 }),
			new Tuple<string, int[]>(@"bs", new int[] { 542, 0, 229, 310, 3 }),
			new Tuple<string, int[]>(@"ca", new int[] { 542, 0, 0, 542, 0 }),
			new Tuple<string, int[]>(@"cs", new int[] { 542, 0, 99, 440, 3 }),
			new Tuple<string, int[]>(@"da", new int[] { 542, 0, 536, 6, 0 }),
			new Tuple<string, int[]>(@"de", new int[] { 542, 0, 542, 0, 0 }),
			new Tuple<string, int[]>(@"dv", new int[] { 542, 0, 516, 24, 2 }),
			new Tuple<string, int[]>(@"el", new int[] { 542, 0, 541, 1, 0 }),
			new Tuple<string, int[]>(@"en-GB", new int[] { 542, 0, 1, 541, 0 }),
			new Tuple<string, int[]>(@"en-US", new int[] { 542, 0, 542, 0, 0 }),
			new Tuple<string, int[]>(@"es", new int[] { 542, 0, 536, 6, 0 }),
			new Tuple<string, int[]>(@"et", new int[] { 542, 0, 529, 13, 0 }),
			new Tuple<string, int[]>(@"fa", new int[] { 542, 0, 210, 328, 4 }),
			new Tuple<string, int[]>(@"fi", new int[] { 542, 0, 536, 6, 0 }),
			new Tuple<string, int[]>(@"fr", new int[] { 542, 0, 457, 85, 0 }),
			new Tuple<string, int[]>(@"fy", new int[] { 542, 0, 144, 392, 6 }),
			new Tuple<string, int[]>(@"gl", new int[] { 542, 0, 149, 391, 2 }),
			new Tuple<string, int[]>(@"gu", new int[] { 542, 0, 19, 520, 3 }),
			new Tuple<string, int[]>(@"he", new int[] { 542, 0, 39, 500, 3 }),
			new Tuple<string, int[]>(@"hi", new int[] { 542, 0, 46, 496, 0 }),
			new Tuple<string, int[]>(@"hr", new int[] { 542, 0, 262, 279, 1 }),
			new Tuple<string, int[]>(@"ht", new int[] { 542, 0, 0, 542, 0 }),
			new Tuple<string, int[]>(@"hu", new int[] { 542, 0, 473, 69, 0 }),
			new Tuple<string, int[]>(@"hy", new int[] { 542, 0, 22, 520, 0 }),
			new Tuple<string, int[]>(@"id", new int[] { 542, 0, 519, 23, 0 }),
			new Tuple<string, int[]>(@"is", new int[] { 542, 0, 542, 0, 0 }),
			new Tuple<string, int[]>(@"it", new int[] { 542, 0, 261, 281, 0 }),
			new Tuple<string, int[]>(@"ja", new int[] { 542, 0, 22, 520, 0 }),
			new Tuple<string, int[]>(@"ka", new int[] { 542, 0, 80, 457, 5 }),
			new Tuple<string, int[]>(@"kk", new int[] { 542, 0, 78, 464, 0 }),
			new Tuple<string, int[]>(@"kn", new int[] { 542, 0, 22, 520, 0 }),
			new Tuple<string, int[]>(@"ko", new int[] { 542, 0, 20, 518, 4 }),
			new Tuple<string, int[]>(@"ku", new int[] { 542, 0, 17, 525, 0 }),
			new Tuple<string, int[]>(@"lt", new int[] { 542, 0, 305, 228, 9 }),
			new Tuple<string, int[]>(@"lv", new int[] { 542, 0, 19, 520, 3 }),
			new Tuple<string, int[]>(@"mk", new int[] { 542, 0, 321, 219, 2 }),
			new Tuple<string, int[]>(@"ml", new int[] { 542, 0, 28, 514, 0 }),
			new Tuple<string, int[]>(@"mn", new int[] { 542, 0, 81, 461, 0 }),
			new Tuple<string, int[]>(@"ms", new int[] { 542, 0, 223, 319, 0 }),
			new Tuple<string, int[]>(@"mt", new int[] { 542, 0, 19, 520, 3 }),
			new Tuple<string, int[]>(@"my", new int[] { 542, 0, 0, 542, 0 }),
			new Tuple<string, int[]>(@"ne", new int[] { 542, 0, 54, 488, 0 }),
			new Tuple<string, int[]>(@"nl", new int[] { 542, 0, 542, 0, 0 }),
			new Tuple<string, int[]>(@"no", new int[] { 542, 0, 502, 39, 1 }),
			new Tuple<string, int[]>(@"pl", new int[] { 542, 0, 380, 158, 4 }),
			new Tuple<string, int[]>(@"pt", new int[] { 542, 0, 492, 47, 3 }),
			new Tuple<string, int[]>(@"ro", new int[] { 542, 0, 174, 366, 2 }),
			new Tuple<string, int[]>(@"ru", new int[] { 542, 0, 475, 67, 0 }),
			new Tuple<string, int[]>(@"si", new int[] { 542, 0, 0, 542, 0 }),
			new Tuple<string, int[]>(@"sk", new int[] { 542, 0, 151, 385, 6 }),
			new Tuple<string, int[]>(@"sl", new int[] { 542, 0, 274, 266, 2 }),
			new Tuple<string, int[]>(@"so", new int[] { 542, 0, 0, 542, 0 }),
			new Tuple<string, int[]>(@"sq", new int[] { 542, 0, 19, 520, 3 }),
			new Tuple<string, int[]>(@"sr", new int[] { 542, 0, 457, 85, 0 }),
			new Tuple<string, int[]>(@"sv", new int[] { 542, 0, 156, 382, 4 }),
			new Tuple<string, int[]>(@"sw", new int[] { 542, 0, 19, 520, 3 }),
			new Tuple<string, int[]>(@"ta", new int[] { 542, 0, 542, 0, 0 }),
			new Tuple<string, int[]>(@"te", new int[] { 542, 0, 27, 514, 1 }),
			new Tuple<string, int[]>(@"th", new int[] { 542, 0, 180, 353, 9 }),
			new Tuple<string, int[]>(@"tr", new int[] { 542, 0, 364, 175, 3 }),
			new Tuple<string, int[]>(@"uk", new int[] { 542, 0, 219, 320, 3 }),
			new Tuple<string, int[]>(@"ur", new int[] { 542, 0, 103, 439, 0 }),
			new Tuple<string, int[]>(@"vi", new int[] { 542, 0, 537, 5, 0 }),
			new Tuple<string, int[]>(@"zh-CN", new int[] { 542, 0, 82, 457, 3 }),
			new Tuple<string, int[]>(@"zh-HK", new int[] { 542, 0, 0, 542, 0 }),
			new Tuple<string, int[]>(@"zh-TW", new int[] { 542, 0, 20, 520, 2 }),
		};
	}
}
