/*
 * Builds snippets of client-side JavaScript that call the _ht_userHistory functions to add,
 * process or clear a user's page history. Each method has an int overload that first turns the
 * user id into a token with HashProvider's MD5 option as lower-case hex, so the scripts carry that
 * token rather than the raw id.
 */
using cz.ZentaVia.Core.Cryptography;
using System;
using System.Security;
using System.Web;

namespace cz.ZentaVia.Web.Components {
    public static class UserPageHistoryLocalStore {

        public static string getUserToken(int idUser) {
            return HashProvider.getHashHex(idUser.ToString(), eHashFunc.MD5, eHexOutput.LowerCase);
        }

        public static string jsAdd(int idUser, string pageName, string url, int limit = 5) {
            return jsAdd(getUserToken(idUser), pageName, url, limit);
        }
        public static string jsAdd(string userToken, string pageName, string url, int limit = 5) {
            // Both values go inside single-quoted JavaScript literals, so they are first
            // XML-escaped and then string-encoded; for example, a page name Tom's becomes
            // Tom&apos;s before the encoding.
            pageName = HttpUtility.JavaScriptStringEncode(SecurityElement.Escape(pageName));
            url = HttpUtility.JavaScriptStringEncode(SecurityElement.Escape(url));

            // The limit is written unquoted as a number, and it defaults to 5.
            return String.Format("_ht_userHistoryAdd('{0}', '{1}', '{2}', {3});", userToken, pageName, url, limit);
        }

        public static string jsProcess(int idUser, string functionName) {
            return jsProcess(getUserToken(idUser), functionName);
        }
        public static string jsProcess(string userToken, string functionName) {
            // The function name is inserted without quotes, so the script receives it as code,
            // such as a callback name, and not as a string.
            return "_ht_userHistoryProcess('" + userToken + "', " + functionName + ")";
        }

        public static string jsClear(int idUser) {
            return jsClear(getUserToken(idUser));
        }
        public static string jsClear(string userToken) {
            return "_ht_userHistoryClear('" + userToken + "');";
        }
    }
}
