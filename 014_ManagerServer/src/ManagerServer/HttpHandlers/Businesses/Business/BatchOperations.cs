using System;
using System.Linq;
using System.Net;
using ManagerServer.Extensions;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>The page a list offers for acting on many of its objects at once.</summary>
    public abstract class BatchOperations : HtmlResource
    {
    }

    /// <summary>
    /// Every stored T (but the form's defaults) with a box to tick; the ticked ones (posted as Keys) are deleted together.
    /// </summary>
    public abstract class BatchOperations<T> : BatchOperations where T : Manager.Model.Object
    {
        public override void Get()
        {
            using (new Template(this, Strings.BatchDelete))
            using (PostForm(ToUrl()))
            {
                foreach (var o in Objects.Get(FileID.Value).OfType<T>().Where(x => !x.IsFormDefault()).OrderBy(x => x.ToString()))
                    using (Div())
                    {
                        InputCheckbox(name: "Keys", value: o.Key.ToString());
                        Write(" " + WebUtility.HtmlEncode(o.ToString() ?? ""));
                    }
                using (Div(style: "margin-top: 20px"))
                    InputSubmit(@class: "inline-block rounded px-4 py-2 font-bold text-white bg-red-600", value: Strings.Delete);
            }
        }

        public override void Post()
        {
            var keys = Request.Form["Keys"].Select(Guid.Parse).ToHashSet();
            var delete = Objects.Get(FileID.Value).OfType<T>().Where(x => keys.Contains(x.Key)).Select(x => x.Key).ToArray();
            if (delete.Length > 0)
                Manager.ApplicationData.Process(FileID.Value, null, delete, this.GetCurrentUser()?.Username);
            Write(delete.Length.ToString());
        }
    }
}
