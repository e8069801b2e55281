/*
 * Exposes the license's delinquent flag: GET writes its current value as text, and POST sets it
 * from the Value field, saves the license back and writes OK.
 */
using System.Linq;
using HttpFramework;
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers
{
    sealed class Delinquent : HtmlResource
    {
        public bool Value;

        public override void Get()
        {
            // Single throws unless exactly one License with the expected key is stored under the
            // empty Guid.
            var license = Objects.Get(System.Guid.Empty)
                .OfType<Manager.Model.License>().Single(x => x.Key == Manager.Serialization.License);
            Write(license.IsDelinquent.ToString());
        }

        public override void Post()
        {
            var license = Objects.Get(System.Guid.Empty)
                .OfType<Manager.Model.License>().Single(x => x.Key == Manager.Serialization.License);
            license.IsDelinquent = Value;
            Objects.Put(System.Guid.Empty, license);
            Write("OK");
        }
    }
}
