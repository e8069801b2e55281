/*
 * Renders and handles the business logo settings page. Get shows the current logo through a
 * BusinessLogo URL, then a file picker with Update and Delete buttons, all in one multipart POST
 * form. Post either removes the stored logos or replaces them with a small enough upload. It then
 * redirects back to this page, so a browser refresh does not resend the form.
 */
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Logo
{
    [NamespaceEntry]
    internal sealed class BusinessLogoForm : HtmlResource
    {
        public override void Get()
        {
            using (new Template(this, Strings.BusinessLogo))
            using (Form(enctype: Enctype.MultipartFormData, method: "POST"))
            {
                using (Div(cssClass: "panel panel-default"))
                {
                    using (Div(cssClass: "panel-heading"))
                    {
                        using (Span(cssClass: "header"))
                        {
                            Write(Strings.BusinessLogo);
                        }
                    }
                    using (Div(cssClass: "panel-body", style: "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
                    {
                        // FirstOrDefault copes with several stored logos, although Post leaves at
                        // most one behind.
                        var logo = Objects.Get(FileID.Value).OfType<Manager.Model.Logo>().FirstOrDefault();
                        if (logo != null)
                        {
                            var content = logo.Content;
                            // A logo with null or empty content gets no image, because
                            // BusinessLogo would write nothing for it.
                            if (content != null && content.Length > 0)
                            {
                                Img(new BusinessLogo { FileID = FileID, Key = logo.Key }.ToUrl(), style: "max-width: 300px; max-height: 150px; border: 2px #ccc inset; margin-bottom: 20px");
                            }
                        }
                        using (Div(cssClass: "form-group"))
                        {
                            using (Label())
                            {
                                Write(Strings.SelectFileFromYourComputer);
                            }
                            InputFile(name: "File");
                            using (P(cssClass: "help-block"))
                            {
                                Write("You image file size must be less than 250 KB. If your file is too large, save it as a different type or reduce the quality.");
                            }
                        }
                    }
                    using (Div(cssClass: "panel-footer", style: "padding: 15px 30px"))
                    {
                        InputSubmit(cssClass: "btn btn-success", style: "font-weight: bold", value: Strings.Update);
                        InputSubmit(cssClass: "btn btn-danger", style: "font-weight: bold; margin-left: 10px", name: "Delete", value: Strings.Delete);
                    }
                }
            }
        }

        public override void Post()
        {
            // A form only sends a submit button's name when that button is clicked. Delete
            // therefore takes priority even if a file was also chosen.
            if (Request.Form.ContainsKey("Delete"))
            {
                // The keys are collected with ToArray first, so each removal works from a fixed
                // list rather than from the live query.
                foreach (var key in Objects.Get(FileID.Value).OfType<Manager.Model.Logo>().Select(x => x.Key).ToArray())
                {
                    Objects.Remove(FileID.Value, key);
                }
            }
            else if (Request.Files.Count > 0)
            {
                // Only the first uploaded file is used.
                var file = Request.Files[0];
                // Uploads of 256000 bytes or more are ignored, and the existing logo stays. The
                // page just redirects without showing any message.
                if (file.Content.Length < 256000)
                {
                    // The old logos are removed before the new one is put, so the business ends up
                    // with a single logo under a new Key.
                    foreach (var key in Objects.Get(FileID.Value).OfType<Manager.Model.Logo>().Select(x => x.Key).ToArray())
                    {
                        Objects.Remove(FileID.Value, key);
                    }
                    Objects.Put(FileID.Value, new Manager.Model.Logo
                    {
                        Key = Guid.NewGuid(),
                        ContentType = file.ContentType,
                        Content = file.Content
                    });
                }
            }
            Response.Redirect(this.ToUrl());
        }
    }
}
