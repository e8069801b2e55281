/*
 * Sends a test email through SMTP settings posted from a form. The message goes from the chosen
 * sender address to that same address. The response is either a success text or the exception's
 * message with status 500.
 */
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using System;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
	internal sealed class EmailTest : HtmlResource
	{
		public sealed class FormData
		{
			public string Email;
			public string Name;
			public string Host;
			public int? Port;
			public bool RequiresAuthentication;
			public string Username;
			public string Password;
			public bool Ssl;
		}

		public override void Post()
		{
			try
			{
				var form = HttpFramework.Serialization.Parse<FormData>(Request.Form);

				// Falls back to an empty BusinessDetails when none is stored. SingleOrDefault
				// throws on duplicate keys, and the catch below handles that.
				var businessDetails = Objects.Get(this.FileID.Value).OfType<BusinessDetails>().SingleOrDefault(x => x.Key == Manager.Serialization.BusinessDetails) ?? new BusinessDetails();
				// The sender name is taken from the form first, then the stored business name,
				// then Objects.GetBusinessName.
				var name = form.Name;
				if (String.IsNullOrWhiteSpace(name))
					name = businessDetails.BusinessName;
				if (String.IsNullOrWhiteSpace(name))
					name = Objects.GetBusinessName(this.FileID.Value);

				var email = form.Email;
				if (String.IsNullOrWhiteSpace(email))
					email = "no-reply@no-reply.io";
				else
					email = email.Replace("&lt;", "<").Replace("&gt;", ">");

				var fromAddress = new MailAddress("no-reply@no-reply.io");
				try
				{
					fromAddress = new MailAddress(email, name);
				}
				catch { }

				var message = new MailMessage();
				message.From = fromAddress;
				message.ReplyToList.Add(fromAddress);
				message.To.Add(fromAddress);

				message.Subject = Strings.TestMessage;
				message.SubjectEncoding = Encoding.UTF8;

				message.Body = Strings.TestMessage;
				message.BodyEncoding = Encoding.UTF8;

				// With no port given, 587 is used when SSL is on and 25 otherwise.
				var smtp = new SmtpClient(form.Host, form.Port ?? (form.Ssl ? 587 : 25));
				if (form.RequiresAuthentication)
				{
					smtp.UseDefaultCredentials = false;
					smtp.Credentials = new NetworkCredential
					(
						userName: form.Username,
						password: form.Password
					);
				}
				smtp.EnableSsl = form.Ssl;
				// 20 seconds gives a timeout of 20000 ms.
				smtp.Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds;
				smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
				smtp.Send(message);

				Response.Write(Strings.TestEmailSuccessfullySent);
			}
			catch (Exception e)
			{
				Response.Write(e.Message);
				Response.StatusCode = 500;
			}
		}

	}
}
