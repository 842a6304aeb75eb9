using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;

namespace HelpDesk.Tests
{
    // Talks to the started site as a browser would: signs in, follows redirects, posts the page's form back.
    public sealed class Browser
    {
        static readonly Uri Site = new Uri("http://127.0.0.1:8080/");
        /// <summary>
        /// Automatic redirects are off so that Send can follow them itself, recording each hop and
        /// turning a post into a get.
        /// </summary>
        readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        public HttpStatusCode Status;
        public Uri Url;
        public string Html;
        public HttpContentHeaders ContentHeaders;
        public string Text => WebUtility.HtmlDecode(Html);

        public Browser(string user)
        {
            if (user != null)
            {
                // The credentials are the user name with the fixed password x, as UTF-8 in Base64.
                // A null user sends no Authorization header.
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":x")));
            }
        }

        public Browser Get(string path) => Send(HttpMethod.Get, new Uri(Site, path), null);

        // The fields to change in a post, as ID and value pairs; a null value leaves the field out.
        public static Dictionary<string, string> Fields(params string[] pairs)
        {
            var fields = new Dictionary<string, string>();
            // Reads the pairs two at a time. A later duplicate key overwrites an earlier one, and
            // an odd count throws on the missing value.
            for (int i = 0; i < pairs.Length; i += 2) { fields[pairs[i]] = pairs[i + 1]; }
            return fields;
        }

        // Posts the form with its current values, the changed fields and the button (or an AutoPostBack control).
        public Browser Submit(string control, Dictionary<string, string> fields = null, string file = null, byte[] fileData = null)
        {
            // Starts from what the page would post unchanged. The changes are keyed by full
            // control name so that they replace those values.
            var values = FormValues();
            foreach (var field in fields ?? new Dictionary<string, string>())
            {
                if (field.Value == null) { values.Remove(Name(field.Key)); } else { values[Name(field.Key)] = field.Value; }
            }
            string name = Name(control);
            string tag = Regex.Match(Html, "<(input|select|textarea)[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>").Value;
            // A submit button is sent under its own name and value, like a clicked button. Any
            // other control, such as an AutoPostBack list, a GridView or a Calendar, becomes the
            // __EVENTTARGET, with __EVENTARGUMENT taken from the fields.
            if (tag.StartsWith("<input") && Attr(tag, "type") == "submit") { values[name] = WebUtility.HtmlDecode(Attr(tag, "value")); }
            else { values["__EVENTTARGET"] = name; }
            var action = Regex.Match(tag, "WebForm_DoPostback\\(&quot;[^&]*&quot;,&quot;[^&]*&quot;,&quot;([^&]+)&quot;");
            // If the tag holds a WebForm_DoPostback call with a third quoted argument, that URL is
            // the target; otherwise it is the form's action. Either one is resolved against the
            // current Url.
            Uri target = new Uri(Url, WebUtility.HtmlDecode(action.Success ? action.Groups[1].Value : Attr(Regex.Match(Html, "<form[^>]*>").Value, "action")));
            HttpContent content;
            if (file == null)
            {
                content = new FormUrlEncodedContent(values);
            }
            else
            {
                var multipart = new MultipartFormDataContent();
                foreach (var value in values) { multipart.Add(new StringContent(value.Value), value.Key); }
                var data = new ByteArrayContent(fileData);
                data.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                // A zero-length upload gets an empty file name, as a browser sends when no file is
                // chosen. Otherwise the name encodes the length, so 13 bytes become soubor13.txt,
                // which the tests look for.
                string fileName = fileData.Length > 0 ? "soubor" + fileData.Length + ".txt" : "";
                data.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + Name(file) + "\"", FileName = "\"" + fileName + "\"" };
                multipart.Add(data);
                content = multipart;
            }
            return Send(HttpMethod.Post, target, content);
        }

        Browser Send(HttpMethod method, Uri url, HttpContent content)
        {
            // Reads at most five responses; if the fifth is still a redirect, the fields hold that
            // redirect.
            for (int i = 0; i < 5; i++)
            {
                var response = http.SendAsync(new HttpRequestMessage(method, url) { Content = content }).Result;
                Status = response.StatusCode;
                // Url is the address actually requested, so after redirects it is where the chain
                // stopped.
                Url = url;
                Html = response.Content.ReadAsStringAsync().Result;
                ContentHeaders = response.Content.Headers;
                if ((int)Status < 300 || (int)Status > 399) { break; }
                // Only the path and query of the Location are kept and put back onto Site, so the
                // host in a redirect is ignored. The follow-up request is a GET with no body.
                url = new Uri(Site, new Uri(url, response.Headers.Location).PathAndQuery);
                method = HttpMethod.Get;
                content = null;
            }
            return this;
        }

        // The full name of a control, from its ID ("txtSubject" -> "ctl00$cphMain$txtSubject"), as its form field or postback names it.
        public string Name(string id)
        {
            // Takes a name from a name attribute or from a __doPostBack call with plain or
            // HTML-encoded quotes; it must end with $id or equal id. The closing quote or & keeps
            // lbCat from matching lbCatX. The first match in the page wins, and an id found
            // nowhere is returned unchanged.
            var match = Regex.Match(Html, "(?:name=\"|__doPostBack\\((?:'|&#39;))([^\"'&]*\\$" + Regex.Escape(id) + "|" + Regex.Escape(id) + ")[\"'&]");
            return match.Success ? match.Groups[1].Value : id;
        }

        Dictionary<string, string> FormValues()
        {
            var values = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string tag = input.Value, type = Attr(tag, "type"), name = Attr(tag, "name");
                // Like a browser, leaves out unnamed and disabled inputs, file inputs and every
                // submit button. Submit adds the clicked button itself.
                if (name == null || type == "submit" || type == "file" || tag.Contains("disabled=")) { continue; }
                if ((type == "checkbox" || type == "radio") && !tag.Contains("checked")) { continue; }
                // A checked checkbox without a value posts on.
                values[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // The pattern only finds the selected option when selected comes before value
                // inside its tag.
                var option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"");
                // With nothing selected, a drop-down falls back to its first option, while a list
                // with a size attribute posts nothing, as browsers do.
                if (!option.Success && !select.Value.Contains("size=")) { option = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\""); }
                if (option.Success) { values[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value); }
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            {
                // Trims leading line breaks, because HTML drops the one right after <textarea>.
                values[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            }
            return values;
        }

        static string Attr(string tag, string name)
        {
            // Finds only double-quoted attributes that follow whitespace, and returns null for a
            // missing one.
            var match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }

        // The mails that the SMTP stand-in has written into the run's Maildir: headers and decoded body.
        public static List<string> Mails()
        {
            string maildir = Path.Combine(Environment.GetEnvironmentVariable("HELPDESK_VAR"), "mail", "new");
            var mails = new List<string>();
            // A missing directory yields an empty list. Files pile up over the run, so callers
            // pick their mail by request id or by the difference from an earlier list.
            foreach (string file in Directory.Exists(maildir) ? Directory.GetFiles(maildir) : new string[0])
            {
                // Headers and body are split at the first blank line once carriage returns are
                // removed.
                string[] parts = File.ReadAllText(file).Replace("\r", "").Split("\n\n", 2);
                bool base64 = parts[0].Contains("Content-Transfer-Encoding: base64");
                // A base64 body is decoded as UTF-8 so the tests can search its text.
                mails.Add(parts[0] + "\n\n" + (base64 ? Encoding.UTF8.GetString(Convert.FromBase64String(parts[1])) : parts[1]));
            }
            return mails;
        }
    }
}
