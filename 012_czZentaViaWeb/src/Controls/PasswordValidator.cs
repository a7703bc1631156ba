/*
 * Shows a live checklist of password rules beside a password text box and offers a matching
 * server-side check. Both the password and username boxes are found by ID through the validator's
 * parent. PreRender points the password box's onkeyup at a generated script function, which marks
 * each rule's div with pass_ok or pass_fail using jQuery. Render builds those divs from texts set
 * by Localize, so Localize must run before rendering. Validate repeats the rules on the server,
 * where letters, digits and a positive minimum length are mandatory.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;
using cz.GarviZo.WebControls;

namespace cz.ZentaVia.Web.Controls
{
    public class PasswordValidator : Control, ILocalizable
    {
        public string UsernameControlID { get; set; }
        public string PasswordControlID { get; set; }
        public bool CheckLetters { get; set; }
        public bool CheckNumbers { get; set; }
        public int CheckMinLength { get; set; }
        public bool CheckUserRoot { get; set; }

        /// <summary>
        /// Four texts in fixed order (letters, digits, minimum length, username); Render reads them
        /// by index, so the array must hold all four.
        /// </summary>
        private string[] CheckTranslation
        {
            get { return (string[]) ViewState["_trans"]; }
            set { ViewState["_trans"] = value; }
        }

        public PasswordValidator()
        {
            CheckLetters = true;
            CheckNumbers = true;
            CheckMinLength = 8;
            CheckUserRoot = true;
        }

        public void Localize(ILocalizationContext cntx, string section)
        {
            CheckTranslation = new[]
                                   {
                                       cntx.GetText("passvalidate", "check_letters"),
                                       cntx.GetText("passvalidate", "check_numbers"),
                                       cntx.GetText("passvalidate", "check_minlen"),
                                       cntx.GetText("passvalidate", "check_username")
                                   };
        }

        public void getLanguageKeys(LanguageKeyList keys)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The password control must be a WebControl for the cast below; its onkeyup calls the
            // function emitted by RenderJS.
            base.OnPreRender(e);

            ((WebControl) GetTextControl(PasswordControlID, "PasswordControlID")).Attributes.Add("onkeyup", ClientID + "_check();");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);

            string[] checks = CheckTranslation;
            writer.Write("<div id=\"" + ClientID + "\">");
            if (CheckLetters)
                RenderCheck(writer, "c1", checks[0]);
            if (CheckNumbers)
                RenderCheck(writer, "c2", checks[1]);
            // A zero or negative minimum hides the length rule, both here and in the client
            // script.
            if (CheckMinLength > 0) 
                RenderCheck(writer, "c3", checks[2] + ": " + CheckMinLength);
            if (CheckUserRoot)
                RenderCheck(writer, "c4", checks[3]);
            writer.Write("</div>");

            RenderJS(writer);
        }

        private void RenderCheck(HtmlTextWriter writer, String id, String text)
        {
            writer.Write("<div id=\"" + ClientID + "_" + id + "\" class=\"passcheck\">" + text + "</div>");
        }

        private void RenderJS(HtmlTextWriter writer)
        {
            string passCtrlID = ((WebControl) GetTextControl(PasswordControlID, "PasswordControlID")).ClientID;
            writer.Write("<script type=\"text/javascript\">");
            writer.Write("function " + ClientID + "_check() { ");
            writer.Write("$('#" + ClientID + " .passcheck').removeClass('pass_fail pass_ok');");
            writer.Write(" var pass = document.getElementById('" + passCtrlID + "').value;");
            // With an empty password the rules stay unmarked, since their classes were just
            // cleared.
            writer.Write("if(pass == null || pass.length <= 0) return; "); // check if there is no password .. and skip

            if (CheckMinLength > 0)
                writer.Write(string.Format("$('#{0}_c3').addClass((pass.length < {1}) ? 'pass_fail' : 'pass_ok');", ClientID, CheckMinLength));
            if (CheckLetters)
                writer.Write("$('#" + ClientID + "_c1').addClass(new RegExp(\"[a-zA-Z]\").test(pass) ? 'pass_ok' : 'pass_fail');");
            if (CheckNumbers)
                writer.Write("$('#" + ClientID + "_c2').addClass(new RegExp(\"[0-9]\").test(pass) ? 'pass_ok' : 'pass_fail');");
            if (CheckUserRoot)
            {
                string userCtrlID = ((WebControl)GetTextControl(UsernameControlID, "UsernameControlID")).ClientID;
                writer.Write(" var user = document.getElementById('" + userCtrlID + "').value;");
                writer.Write("if(user != null && user.length > 0) { ");
                // The username text becomes part of a client regex; the rule fails when the
                // password contains it, and is skipped while the username box is empty.
                writer.Write("$('#" + ClientID + "_c4').addClass(new RegExp('.*' + user + '.*').test(pass) ? 'pass_fail' : 'pass_ok');");
                writer.Write("}");
            }

            writer.Write("}");
            // Runs the check once when the page loads, so prefilled values are marked straight
            // away.
            writer.Write(ClientID + "_check();");
            writer.Write("</script>");
        }

        public bool Validate()
        {
            // The password is trimmed, so surrounding spaces count neither toward length nor
            // toward matching the username.
            string password = GetTextControl(PasswordControlID, "PasswordControlID").Text.Trim();
            if (string.IsNullOrWhiteSpace(password))
                return false;

            // check simple validations (only letters/numbers, no password user root, length ... )
            if (!Regex.IsMatch(password, BuildRegex()))
                return false;

            // skip user root check if not specified
            if (!CheckUserRoot)
                return true;

            ITextControl username = GetTextControl(UsernameControlID, "UsernameControlID");
            // The trimmed username is escaped, so any literal occurrence fails validation; with an
            // empty username the pattern is .*.*, which matches any password, so the result is
            // false.
            return !Regex.IsMatch(password, ".*" + Regex.Escape(username.Text.Trim()) + ".*"); // check if password contains username
        }

        private ITextControl GetTextControl(string id, string propertyName)
        {
            if(string.IsNullOrWhiteSpace(id)) 
                throw new ArgumentException("Missing " + propertyName);

            // Parent.FindControl is used, so both boxes must be reachable from the validator's
            // parent; a missing ID or a non-text control throws.
            var ctrl = Parent.FindControl(id) as ITextControl;
            if (ctrl == null)
                throw new ArgumentException("Unable to find text control for id: [" + id + "] - same parent lookup");

            return ctrl;
        }

        /// <summary>
        /// The server regex always requires letters, digits and a length, so clearing either flag
        /// or setting the minimum to zero or below makes Validate throw instead of skipping the
        /// rule.
        /// </summary>
        private void ValidateParams()
        {
            if (!CheckLetters)
                throw new InvalidOperationException("Check letters is required");
            if (!CheckNumbers)
                throw new InvalidOperationException("Check numbers is required");
            if (CheckMinLength <= 0)
                throw new InvalidOperationException("Check min lenght is required");
        }

        private string BuildRegex()
        {
            ValidateParams();

            // Lookaheads demand a letter and a digit anywhere; the first character must be a
            // letter or digit and .{n-1,} adds the rest, e.g. CheckMinLength 8 gives .{7,}, so at
            // least 8 characters.
            return "^(?=.*[A-Za-z])(?=.*[0-9])[A-Za-z0-9].{" + (CheckMinLength -1) + ",}$";
        }
    }
}
