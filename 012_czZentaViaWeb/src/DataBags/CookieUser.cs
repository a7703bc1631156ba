/*
 * Holds a user's names and avatar; ShowLoginName and Style depend only on whether UserName is
 * empty.
 */
namespace cz.ZentaVia.Web.DataBags { 
    public class CookieUser {		
		public string UserName { get; set; }
		public string FriendlyName { get; set; }
		public string AvatarName { get; set; }

		public bool ShowLoginName => string.IsNullOrEmpty(UserName);

		public string Style { get {
				if (!string.IsNullOrEmpty(UserName)) return "padding-top:70px;";
				return string.Empty;
			}
        }
	}
}
