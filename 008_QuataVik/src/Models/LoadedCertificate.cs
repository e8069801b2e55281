using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Avalonia.Media;
using QuataVik.Properties;
using QuataVik.Services.Certificates;
using QuataVik.Services.UI;

namespace QuataVik.Models;

/// <summary>
/// View model for one certificate row; every member tolerates a null Certificate.
/// </summary>
public class LoadedCertificate
{
	public LoadedCertificate(X509Certificate2 certificate)
	{
		Certificate = certificate;
	}

	public X509Certificate2? Certificate { get; set; }

	public string DisplayName => $"{Certificate?.GetNameInfo(X509NameType.SimpleName, false)} - {Certificate?.NotBefore:yyyy MM dd} - {Certificate?.NotAfter:yyyy MM dd}";

	public bool Qualified
	{
		get
		{
			if (Certificate == null)
			{
				return false;
			}

			return Certificate.IsQualifiedCertificate();
		}
	}

	public string DisplayLeft
	{
		get
		{
			// Keeps at most 48 characters; a name of 48 or more gets "...", so 48 becomes 48 plus
			// the ellipsis.
			string? disp = new string((Certificate?.GetNameInfo(X509NameType.SimpleName, false) ?? string.Empty).Take(48).ToArray());
			return disp + (disp.Length > 47 ? "..." : "");
		}
	}

	public string DisplayLeftFull => Certificate?.GetNameInfo(X509NameType.SimpleName, false) ?? string.Empty;

	public string BackgroundColor
	{
		get
		{
			// Green only when unexpired with a private key, orange when that also holds within 30
			// days of expiry, red otherwise.
			if (!Expired && (Certificate?.HasPrivateKey ?? false))
			{
				if (Expiring)
				{
					return "#FFA500";
				}

				return "#00FF00";
			}

			return "#FF0000FF";
		}
	}

	public string DisplayRightStart => $"{Certificate?.NotBefore:dd.MM.yyyy}";

	public string DisplayRightEnd => $"{Certificate?.NotAfter:dd.MM.yyyy}";

	/// <summary>
	/// A certificate whose NotBefore is still ahead is not usable even with a key and no expiry.
	/// </summary>
	public bool Usable => (Certificate?.HasPrivateKey ?? false) && !Expired && Certificate.NotBefore < DateTime.Now;

	/// <summary>
	/// Null Certificate makes the lifted comparison false, so a null certificate counts as not
	/// expired.
	/// </summary>
	public bool Expired => Certificate?.NotAfter < DateTime.Now;

	/// <summary>
	/// True for already expired certificates too, since NotAfter before now is also before now plus
	/// 30 days.
	/// </summary>
	public bool Expiring => Certificate?.NotAfter < DateTime.Now.AddDays(30);

	public bool IconNeeded => !Usable || Qualified;

	public bool IsNull => Certificate == null;

	public string? IconToolTip
	{
		get
		{
			if (Certificate == null)
				return null;

			// Order sets precedence: a missing key wins over expiry, and expiry over the qualified
			// mark.
			if (!(Certificate?.HasPrivateKey ?? false))
				return !string.IsNullOrWhiteSpace(Resources.CERTIFICATE_WITHOUT_PRIVATE_KEY) ? Resources.CERTIFICATE_WITHOUT_PRIVATE_KEY : "Certificate without private key";

			if (Expired)
				return !string.IsNullOrWhiteSpace(Resources.CERTIFICATE_EXPIRED) ? Resources.CERTIFICATE_EXPIRED : "Certificate expired";

			if (Qualified)
				return !string.IsNullOrWhiteSpace(Resources.CERTIFICATE_QUALIFIED) ? Resources.CERTIFICATE_QUALIFIED : "Qualified certificate";

			return null;
		}
	}

	public IImage? IconPath
	{
		get
		{
			if (Certificate == null)
				return null;

			if (!(Certificate?.HasPrivateKey ?? false))
				return LoadedImage.NO_KEY_ICON;

			// Every certificate with a private key gets this image, whatever its validity.
			return LoadedImage.EXPIRED;
		}
	}

	public string? IconText
	{
		get
		{
			if (Certificate == null)
				return null;

			if (!(Certificate?.HasPrivateKey ?? false))
				return "\uF084";

			if (Expired)
				return "\uF071";

			if (Qualified)
				return "\uF336";

			return null;
		}
	}
}

/// <summary>
/// Icons load once, on first access, and are shared afterwards.
/// </summary>
public static class LoadedImage
{
	private static readonly Lazy<IImage> NoKeyIconLazy = new Lazy<IImage>(
		() => ImageHelper.LoadFromResource(new Uri("avares://QuataVik/Assets/NoPrivateKeyIcon.png")));

	private static readonly Lazy<IImage> ExpiredLazy = new Lazy<IImage>(
		() => ImageHelper.LoadFromResource(new Uri("avares://QuataVik/Assets/CertificateExpired.png")));

	public static IImage NO_KEY_ICON => NoKeyIconLazy.Value;

	public static IImage EXPIRED => ExpiredLazy.Value;
}
