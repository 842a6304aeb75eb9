// Stand-in for IIS Windows authentication: takes the user from HTTP Basic authentication as typed
// (DOMAIN\name, the password is not checked) and gives it the roles that roles.txt lists for it.
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;

namespace HelpDesk.SignIn
{
    public class BasicSignInModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) => SignIn(((HttpApplication)sender).Context);
        }

        public void Dispose() { }

        static void SignIn(HttpContext context)
        {
            string header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 401;
                // Offers Basic, where IIS Windows authentication offers Negotiate and NTLM.
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"HelpDesk\"");
                context.ApplicationInstance.CompleteRequest();
                return;
            }
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            string name = pair.Split(':')[0];
            string[] roles = File.ReadAllLines(Path.Combine(HttpRuntime.BinDirectory, "roles.txt"))
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length > 1 && string.Equals(fields[0], name, StringComparison.OrdinalIgnoreCase))
                .SelectMany(fields => fields.Skip(1))
                .ToArray();
            // A GenericIdentity of type Basic, where Windows authentication gives a
            // WindowsIdentity.
            context.User = new GenericPrincipal(new GenericIdentity(name, "Basic"), roles);
        }
    }
}
