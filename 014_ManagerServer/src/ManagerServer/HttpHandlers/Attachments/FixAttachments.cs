/*
 * For the current file, takes every attachment not yet marked local and downloads it from Url plus
 * account, "/" and file name into a temp file. It AES-decrypts the download with the attachment's
 * own key and IV, then stores the plaintext in the file's SQLite database as a Blob keyed by the
 * attachment key. Finally it marks the attachment local and saves it. Each attachment's name is
 * written to the response as it is processed.
 */
using HttpFramework;
using Manager;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;

namespace ManagerServer.HttpHandlers.Attachments
{
	internal sealed class FixAttachments : HtmlResource
	{
		/// <summary>Where the attachments are fetched from (the host's AttachmentsUrl setting).</summary>
		internal static string Url = "http://iii.s3-website-us-east-1.amazonaws.com/";

		public FixAttachments()
		{
		}

		public override void Get()
		{
			WebClient webClient = new WebClient();
			Manager.Model.Attachment[] attachments = (
				from x in Objects.Get(FileID.Value).OfType<Manager.Model.Attachment>()
				where !x.IsLocal
				select x).ToArray<Manager.Model.Attachment>();
			for (int i = 0; i < attachments.Length; i++)
			{
				Manager.Model.Attachment attachment = attachments[i];
				string tempFileName = Path.GetTempFileName();
				Path.GetTempFileName();
				object[] objArray = new object[] { Url, attachment.Account, "/", attachment.File };
				webClient.DownloadFile(string.Concat(objArray), tempFileName);
				// The name is written before decryption and storage, so it appears even if storing
				// later fails.
				this.Write(attachment.Name);
				this.Br();
				using (FileStream fileStream = File.OpenRead(tempFileName))
				{
					using (AesManaged aesManaged = new AesManaged())
					{
						aesManaged.Key = attachment.AesKey;
						aesManaged.IV = attachment.AesIV;
						ICryptoTransform cryptoTransform = aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV);
						using (CryptoStream cryptoStream = new CryptoStream(fileStream, cryptoTransform, CryptoStreamMode.Read))
						{
							using (MemoryStream memoryStream = new MemoryStream())
							{
								// The whole decrypted attachment is buffered in memory before
								// being stored.
								cryptoStream.CopyTo(memoryStream);
								byte[] content = memoryStream.ToArray();
								try
								{
									using (SQLiteConnection connection = Objects.SQLiteConnection(FileID.Value))
									{
										ApplicationData.Blob blob = new ApplicationData.Blob();
										blob.Key = attachment.Key;
										blob.Content = content;
										connection.InsertOrReplace(blob);
									}
								}
								catch
								{
									// If the blob insert throws, the attachment is skipped with
									// IsLocal still false, so a later run picks it up again.
									continue;
								}
								attachment.IsLocal = true;
								// Reached only after the blob is stored, so an attachment is never
								// marked local without its content.
								Objects.Put(FileID.Value, attachment);
							}
						}
					}
				}
			}
		}
	}
}
