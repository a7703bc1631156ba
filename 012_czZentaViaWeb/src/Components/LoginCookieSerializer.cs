using cz.ZentaVia.Web.DataBags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace cz.ZentaVia.Web.Components
{
    public static class LoginCookieSerializer
    {
        /// <summary>
        /// Serializuje uzivatele do stringu - nazev, zobrazovane jmeno a avatar
        /// </summary>
        /// <param name="user">uzivatel</param>
        /// <returns>Serializovany uzivatel</returns>
        public static string DeserializeUser(CookieUser user)
        {
            // Fields are joined with '|' in the order UserName, FriendlyName, AvatarName, and
            // SerializeUser reads them back by that position.
            return $"{user.UserName}|{user.FriendlyName}|{user.AvatarName}";
        }

        /// <summary>
        /// Tvoří seznam serializovaných uživatelů oddělených středníkem (';')
        /// </summary>
        /// <param name="usersFromCookie">Seznam uživatelů</param>
        /// <returns>Seznam serializovaných uživatelů</returns>
        public static string DeserializeUsers(List<CookieUser> usersFromCookie)
        {
            // A null or empty list yields an empty string, never null.
            if (usersFromCookie != null && usersFromCookie.Count > 0)
            {
                List<string> users = new List<string>();
                foreach (var user in usersFromCookie)
                {
                    users.Add(DeserializeUser(user));
                }
                // Users are separated by ';', e.g. two users give "a|A|x.png;b|B|y.png".
                return String.Join(";", users.ToArray());
            }

            return String.Empty;
        }

        /// <summary>
        /// Deserializuje uživatele ze stringového záznamu
        /// </summary>
        /// <param name="data">Data uživatele</param>
        /// <returns>Uživatel</returns>
        /// <remarks>Formát: "UserName|FriendlyName|AvatarName"</remarks>
        public static CookieUser SerializeUser(string data)
        {
            // data must not be null, because Split on null throws NullReferenceException.
            string[] user = data.Split('|');
            // Fewer than three parts returns null, and parts after the third are ignored.
            if (user == null || user.Length < 3)
            {
                return null;
            }
            else
            {
                return new CookieUser()
                {
                    UserName = user[0],
                    FriendlyName = user[1],
                    AvatarName = user[2]
                };
            }
        }
    }
}
