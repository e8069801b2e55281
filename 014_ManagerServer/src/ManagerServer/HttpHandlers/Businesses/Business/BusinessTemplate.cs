using System;
using System.Linq;
using System.Text;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// The frame of a page inside one business: the business name above the page's title, then
    /// the page's content (InnerGet2). These pages name the business by the UTF-8 bytes of its
    /// file name, the business key as 32 hex digits.
    /// </summary>
    public abstract class BusinessTemplate : Template
    {
        public new byte[] FileID;

        /// <summary>The key of the business these pages name by file name.</summary>
        protected Guid BusinessKey => FileID == null ? Guid.Empty : ToKey(FileID);

        /// <summary>The key of a business named by the bytes of its file name.</summary>
        public static Guid ToKey(byte[] fileId) => Guid.ParseExact(Encoding.UTF8.GetString(fileId), "N");

        /// <summary>A page of a business: these pages take it by file name, the others by key.</summary>
        public static T Open<T>(Guid fileId) where T : HttpHandler, new()
        {
            var page = new T();
            if (page is BusinessTemplate business)
                business.FileID = Encoding.UTF8.GetBytes(fileId.ToString("N"));
            else
                page.FileID = fileId;
            return page;
        }

        /// <summary>What the current user may see of a business (the menus' rule).</summary>
        private protected BusinessPermissions GetCurrentUserPermissions(byte[] fileId) => HttpHandlerExtensions.GetCurrentUserPermissions(this, fileId);

        /// <summary>The business is also the handler's (FileID as other pages name it), for the extensions the pages hand themselves to.</summary>
        public override System.Threading.Tasks.Task ProcessRequest()
        {
            if (FileID != null)
                base.FileID = BusinessKey;
            return base.ProcessRequest();
        }

        protected sealed override void InnerGet()
        {
            var name = Objects.GetBusinessName(BusinessKey);
            using (Div(null, null, null, null, null, null, "mb-4 text-neutral-500 font-bold"))
                Write(System.Net.WebUtility.HtmlEncode(name ?? ""));
            using (Div(null, null, null, null, null, null, "text-2xl font-bold mb-4"))
                Write(GetTitle());
            InnerGet2();
        }

        protected virtual void InnerGet2()
        {
        }

        /// <summary>The name the changes made by this page are recorded under.</summary>
        protected string GetUserName()
        {
            var user = this.GetCurrentUser();
            return user?.Name ?? user?.Username;
        }
    }

    /// <summary>A button in a page's title bar leading to another page.</summary>
    public sealed class TitleButton
    {
        public string Name;
        public HttpHandler HttpHandler;
    }
}
