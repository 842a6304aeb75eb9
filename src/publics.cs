using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace HelpDesk
{
    /// <summary>
    /// The fields below are read from appSettings once, when the class is first used.
    /// </summary>
    public class publics
    {
        //
        // NAPLNENI PROMENNEHO PREDMETU ZE SOUBORU WEB.CONFIG, KTERY SE NACHAZI V KOREKNOVEM ADRESARI
        //
        public static string FromName = ConfigurationManager.AppSettings["HdFromName"];
        //
        // MAIL ODESILATLE
        //
        public static string FromMail = ConfigurationManager.AppSettings["HdFromMail"];
        //
        // PORFIX EMAILU
        //
        public static string MailPrefix = ConfigurationManager.AppSettings["HdPrefix"];

        //
        // ODESLANI ADRESY
        //
        public static string GetHdServer()
        {
            // If the HdServer key is missing, this is null and EndsWith throws.
            string HdServer = ConfigurationManager.AppSettings["HdServer"];

            //
            // ZKONTROLUJE ZDA JE NA KONCI ADRESY ZNAK /
            // POKUD NEJSOU TAK SE DOPLNI
            //
            if (!(HdServer.EndsWith("/"))) { HdServer = HdServer + "/"; }

            return HdServer;
        }

        //
        // OSETRENI ZNAKU PRO LDAP FILTR
        //
        public static string EscapeLdapFilter(string value)
        {
            // Null becomes an empty string, so a filter built from it matches an empty value.
            if (value == null) { return ""; }

            // The backslash must be replaced first; otherwise the backslashes added by the later
            // replacements would be escaped again. Example: "a*b" becomes "a\2ab".
            return value.Replace("\\", "\\5c")
                        .Replace("*", "\\2a")
                        .Replace("(", "\\28")
                        .Replace(")", "\\29")
                        .Replace("\0", "\\00");
        }
    }
}
