/*
 * Sends user feedback and file attachments to a remote collector endpoint over HTTP. Upload wraps
 * UploadAttachment and keeps only the id from the JSON reply. UploadImage posts a file from disk
 * as multipart form data. SendFeedBack posts form-urlencoded fields, with the app version, OS and
 * instance id appended to the description. Each method builds its own HttpClient and no state is
 * shared. The upload methods log exceptions and return null, while exceptions in SendFeedBack
 * reach the caller.
 */
using System.Net.Http.Json;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ZenbeTra.Services.Feedback
{

    public class FeedbackService : IFeedbackService
    {
        public FeedbackService()
        {

        }
        /// <summary>
        /// Returns the server-assigned id, or null when UploadAttachment yields null because of a
        /// failed status, a thrown exception or an empty JSON body.
        /// </summary>
        public async Task<string?> Upload(byte[] data, string name, long size)
        {
            var response = await UploadAttachment(data, name, size);
            return response != null? response.id:null;
        }

        public async Task<ResultJira?> UploadImage(string file, string fileName, long size)
        {

            // The file name and size go into the query string as given, so the server learns them
            // from the URL rather than from the multipart body.
            var url = $"{ServiceConstants.Feedback.Address}rest/collectors/1.0/tempattachment/YOUR_COLLECTOR_ID?filename={fileName}&size={size}&atl_token=YOUR_ATTACHMENT_ATL_TOKEN&formToken=null&projectId=12973";

            HttpClient httpClient = new HttpClient
            {
                //10 minutes timeout.
                Timeout = TimeSpan.FromMinutes(10),
                BaseAddress = new Uri(url)
            };

            try
            {
                MultipartFormDataContent form = new MultipartFormDataContent();
                // The file is read from the path in file; fileName is used only in the URL. A
                // missing path throws here and ends in the catch below.
                HttpContent content = new StreamContent(File.OpenRead(file));
                content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpg");
                form.Add(content);


                var response = await httpClient.PostAsync(url, form);

                // On a non-success status the body is not read and null is returned.
                return response.IsSuccessStatusCode ? await response.Content.ReadFromJsonAsync<ResultJira>() : null;

            }
            catch (Exception e)
            {
                // Any exception, including a timeout, is logged at Info level and turned into a
                // null result.
                Logging.Log.Info(e, "UploadImage", e.Message);
                return null;
            }

        }

        /// <summary>
        /// Sends the payload bytes as the request body and returns the parsed reply, or null on any
        /// failure.
        /// </summary>
        public async Task<ResultJira?> UploadAttachment(byte[] payload, string filename, long size)
        {
            var url = new Uri($"{ServiceConstants.Feedback.Address}rest/collectors/1.0/tempattachment/YOUR_COLLECTOR_ID?filename={filename}&size={size}&atl_token=YOUR_ATTACHMENT_ATL_TOKEN&formToken=null&projectId=12973");
            try
            {
                MemoryStream MStream = new MemoryStream(payload);

                HttpContent stringContent = new StringContent(filename, System.Text.Encoding.UTF8, "image/jpeg");

                MultipartFormDataContent form = new MultipartFormDataContent();

                form.Add(stringContent, filename);
                // The variable is reassigned to the stream over the payload, and this stream
                // content is what PostAsync sends below.
                stringContent = new StreamContent(MStream);
                stringContent.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data");

                using (var client = new HttpClient())
                {
                    var result = await client.PostAsync(url, stringContent);

                    // The body is parsed as JSON before the status is checked, so an error body
                    // that is not JSON throws and ends in the catch, which returns null.
                    var json = await result.Content.ReadFromJsonAsync<ResultJira>();

                    if (result.IsSuccessStatusCode)
                    {
                        return json;
                    }
                    else
                    {
                        dynamic dynObj = Newtonsoft.Json.JsonConvert.DeserializeObject(await result.Content.ReadAsStringAsync());
                        string errorResponse = dynObj;
                    }

                }
            }
            catch (Exception e)
            {
                Logging.Log.Info(e, "UploadAttachment", e.Message);
            }

            // Reached after a non-success status or a caught exception.
            return null;
        }

        public async Task<bool> SendFeedBack(string name, string email, string title, string description, string image, string instanceId)
        {
            // The version reported is the entry assembly's informational version, not this
            // library's.
            string appversion = System.Reflection.Assembly.GetEntryAssembly().GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>().InformationalVersion;
            // The checks run in order and a later match overwrites an earlier one; on an unmatched
            // OS the platform stays empty.
            string platform = string.Empty;

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                platform = Analytics.Enum.PlataformEnum.Windows.ToString();
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                platform = Analytics.Enum.PlataformEnum.Linux.ToString();
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                platform = Analytics.Enum.PlataformEnum.Mac.ToString();
            }

            // Example: description "Crash", version "1.2", Windows, instance "abc" gives "Crash\n
            // Version: 1.2\n SO: Windows\n InstanceId: abc".
            description = description + "\n Version: " + appversion + "\n SO: " + platform + "\n InstanceId: " + instanceId;



            // A list of pairs keeps insertion order and lets a key appear more than once, as pid
            // and atl_token do here.
            var payload = new List<KeyValuePair<string, string>>();

            payload.Add(new KeyValuePair<string, string>("atl_token", "YOUR_FEEDBACK_ATL_TOKEN"));
            payload.Add(new KeyValuePair<string, string>("pid", "12973"));
            payload.Add(new KeyValuePair<string, string>("summary", title));
            payload.Add(new KeyValuePair<string, string>("screenshot", ""));
            payload.Add(new KeyValuePair<string, string>("pid", "12973"));
            payload.Add(new KeyValuePair<string, string>("atl_token", " YOUR_FEEDBACK_ATL_TOKEN"));
            payload.Add(new KeyValuePair<string, string>("description", description));
            payload.Add(new KeyValuePair<string, string>("_tricky_", ""));
            payload.Add(new KeyValuePair<string, string>("fullname", name));
            payload.Add(new KeyValuePair<string, string>("email", email));

            // The image field is sent only when an image value is given; otherwise the field is
            // omitted entirely.
            if (!string.IsNullOrEmpty(image))
                payload.Add(new KeyValuePair<string, string>("filetoconvert", image));


            payload.Add(new KeyValuePair<string, string>("webInfo", ""));


            var content = new FormUrlEncodedContent(payload);

            var client = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, $"{ServiceConstants.Feedback.Address}rest/collectors/1.0/template/custom/YOUR_COLLECTOR_ID")
            {
                Content = content
            };
            var response = await client.SendAsync(request);


            // Only the status code matters; the response body is ignored.
            return response.IsSuccessStatusCode;
        }
    }

    /// <summary>
    /// Holds the name and id read from the attachment upload reply; Upload uses only id.
    /// </summary>
    public class ResultJira
    {
        public string name { get; set; }
        public string id { get; set; }
    }
}
