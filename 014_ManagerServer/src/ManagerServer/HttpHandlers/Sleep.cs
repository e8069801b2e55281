/*
 * Test page: a GET shows a form with a Delay field defaulting to 1, and a POST waits that many
 * seconds, writing one line before the wait and one after.
 */
using System.Threading.Tasks;

using HttpFramework;

namespace ManagerServer.HttpHandlers
{
    sealed class Sleep : HttpHandler
    {
        public override Task GetAsync()
        {
            using (Form())
            {
                InputText(null, "Delay", "1", false);

                InputSubmit();
            }

            return Task.CompletedTask;
        }

        public async override Task PostAsync()
        {
            var form = await Request.ReadFormAsync();

            // The field is in seconds and is converted to milliseconds, so 3 becomes 3000.
            // int.Parse throws on a non-numeric value, and any negative entry makes Task.Delay
            // throw.
            var delay = int.Parse(form["Delay"].ToString()) * 1000;

            Write("Sleeping for " + delay + "ms");
            Br();

            await Task.Delay(delay);

            Write("Awake after " + delay + "ms");
        }
    }
}
