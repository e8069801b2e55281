using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
    /// <summary>
    /// A stored report of type T (found by Key) that writes its own page; an unknown key goes back
    /// to the parent page.
    /// </summary>
    public abstract class Report3<T> : HtmlResource where T : Manager.Model.Object
    {
        public Guid Key;

        public abstract string Name { get; }

        public virtual HttpHandler ParentHandler => new Start { FileID = FileID };

        public virtual HttpHandler EditHandler => null;

        public abstract void GetInner(T report);

        public override void Get()
        {
            var report = Objects.Get(FileID.Value).OfType<T>().SingleOrDefault(x => x.Key == Key);
            if (report == null)
            {
                Response.Redirect(ParentHandler.ToUrl());
                return;
            }
            using (new Template(this, Name))
            {
                if (EditHandler != null)
                    using (A(EditHandler.ToUrl()))
                        Write(Globalization.Strings.Edit);
                GetInner(report);
            }
        }
    }
}
