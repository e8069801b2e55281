/*
 * Decides once per process, on first read, whether Stripe runs in live mode.
 */
namespace ManagerServer
{
	public sealed class Stripe
	{
		static bool? liveMode;

		public static bool LiveMode
		{
			get
			{
				if (!liveMode.HasValue)
				{
					var stripeFile = System.IO.Path.Combine(Manager.Objects.BaseDirectory, "stripe");
					if (!System.IO.File.Exists(stripeFile))
						liveMode = true;
					else
					{
						var stripe = System.IO.File.ReadAllText(stripeFile);
						// The comparison is exact, so a file holding "test" plus a trailing
						// newline still selects live mode.
						if (!stripe.Equals("test"))
							liveMode = true;
						else
							liveMode = false;
					}
				}

				return liveMode.Value;
			}
		}
	}
}
