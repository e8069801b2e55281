/*
 * Filters mounts by their Enabled flag, either returning every enabled mount or requiring that at
 * most one is enabled. The IList overloads cast to IReadOnlyList and forward, so both list types
 * share one implementation.
 */
using System.Collections.Generic;
using System.Linq;
using obveLin.Models;

namespace obveLin.Extensions;

public static class QuaronexMountExtensions
{
	public static QuaronexMount? GetSingleActiveMount(this IReadOnlyList<QuaronexMount> mounts)
	{
		var enabledMounts = mounts.Where(x => x.Enabled).ToList();

		// None enabled yields null, exactly one is returned, and two or more throw, with four
		// message sentences joined by blank lines.
		return enabledMounts.Count switch
		{
			> 1 => throw new Services.MultiMountUnsupportedException(string.Join(
				"\n\n",
				"Only one mount can be enabled at a time.",
				"To access multiple cloud providers, create a mount with multiple credentials instead of separate mounts.",
				"To use a different mount, disable the current one first.",
				"Multiple mount support is coming soon.")),
			0 => null,
			_ => enabledMounts.First()
		};
	}

	/// <summary>
	/// The argument must also implement IReadOnlyList&lt;QuaronexMount&gt;, as List&lt;T&gt; does; any
	/// other IList throws InvalidCastException at this cast.
	/// </summary>
	public static QuaronexMount? GetSingleActiveMount(this IList<QuaronexMount> mounts)
		=> GetSingleActiveMount((IReadOnlyList<QuaronexMount>)mounts);

	/// <summary>
	/// ToList builds a new list, so changing the result leaves the source untouched.
	/// </summary>
	public static IList<QuaronexMount> GetActiveMounts(this IReadOnlyList<QuaronexMount> mounts)
		=> mounts.Where(x => x.Enabled).ToList();

	public static IList<QuaronexMount> GetActiveMounts(this IList<QuaronexMount> mounts)
		=> GetActiveMounts((IReadOnlyList<QuaronexMount>)mounts);
}
