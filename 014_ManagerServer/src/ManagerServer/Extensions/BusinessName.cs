/*
 * Finds the name and contact details of the current business. The name comes from the Business
 * record in the application-wide database, keyed by Guid.Empty. The details come from the
 * business's own database. GetBusinessDetails falls back to GetBusinessName when no name is stored
 * with the details.
 */
using System;
using System.Linq;
using Manager;
using Model = Manager.Model;

namespace ManagerServer.Extensions
{
    public static class BusinessName
    {
        public static string GetBusinessName(this HttpHandler httpHandler)
        {
            // Single throws unless exactly one Business matches the handler's FileID.
            var business =
                httpHandler.Objects.Get(Guid.Empty)
                    .OfType<Model.Business>()
                    .Single(x => x.Key == (Guid)httpHandler.FileID);

            return business.Name;
        }

        internal static BusinessDetails GetBusinessDetails(this HttpHandler httpHandler)
        {
            var result = new BusinessDetails();

            var businessDetails =
                httpHandler.Objects.Get((Guid)httpHandler.FileID)
                    .OfType<Model.BusinessDetails>()
                    .FirstOrDefault(x => x.Key == Manager.Serialization.BusinessDetails);

            if (businessDetails != null)
            {
                result.BusinessContactInformation = businessDetails.BusinessContactInformation;
                result.BusinessName = businessDetails.BusinessName;
                result.BusinessIdentifier = businessDetails.BusinessIdentifier;
            }

            // Blank or missing contact text gets a fixed default, and IsDefault lets callers tell
            // it apart from stored text.
            if (String.IsNullOrWhiteSpace(result.BusinessContactInformation))
            {
                result.IsDefault = true;
                result.BusinessContactInformation = "1313 Webfoot Walk\nDuckburg\nCalisota";
            }

            // A blank stored name is replaced by the name on the Business record.
            if (String.IsNullOrWhiteSpace(result.BusinessName))
            {
                result.BusinessName = GetBusinessName(httpHandler);
            }

            return result;
        }

        public sealed class BusinessDetails
        {
            public string BusinessName;
            public string BusinessContactInformation;
            public string BusinessIdentifier;
            public bool IsDefault;
        }
    }
}
