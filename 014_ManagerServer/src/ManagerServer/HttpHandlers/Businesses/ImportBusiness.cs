using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Manager;
using Manager.Model;
using ManagerServer.Globalization;

namespace ManagerServer.HttpHandlers.Businesses
{
    /// <summary>Takes a business data file (as the data folder holds them) and adds it as a new business named after the file.</summary>
    internal sealed class ImportBusiness : Template
    {
        internal override string GetTitle() => Strings.ImportBusiness;

        protected override void InnerGet()
        {
            using (Div(null, null, null, null, null, null, "bg-white border border-neutral-300 shadow p-16 mx-auto max-w-prose"))
            using (Form(method: "POST", enctype: HttpFramework.Enctype.MultipartFormData))
            using (Div(null, null, null, null, null, null, "flex flex-col space-y-8"))
            {
                using (Div(null, null, null, null, null, null, "text-3xl font-bold"))
                    Write(Strings.ImportBusiness);
                InputFile(name: "File");
                using (PrimaryButton())
                    Write(Strings.ImportBusiness);
            }
        }

        protected override Task InnerPost()
        {
            var file = Request.Files.FirstOrDefault();
            if (file == null || file.Content.Length == 0)
            {
                Response.Redirect(ToUrl());
                return Task.CompletedTask;
            }
            var business = new Manager.Model.Business { Key = Guid.NewGuid(), Name = Path.GetFileNameWithoutExtension(file.FileName) };
            File.WriteAllBytes(Path.Combine(ApplicationData.BaseDirectory, business.Key.ToString("N") + ".manager"), file.Content);
            Objects.Put(Guid.Empty, business);
            Response.Redirect(new Businesses().ToUrl());
            return Task.CompletedTask;
        }
    }
}
