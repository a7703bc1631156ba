/*
 * Drives two example pages through one PageSession each, a GET and then postbacks of form fields,
 * and checks the returned HTML for fixed strings. The first test looks for the page's view state
 * fields and client scripts, and for a postback counter that climbs across postbacks. It then
 * expects a postback with a changed query string to be refused. The second test expects confirming
 * a context page to render a close call that wraps the callback named in its query string.
 */
using System.Collections.Generic;
using Xunit;

namespace Backend.Tests.WebControls
{
    /// <summary>
    /// examples/web/Infrastructure.aspx on ParentPageBase and Site.master, and RoomEdit.aspx, a
    /// ContextPage on Context.master.
    /// </summary>
    [Collection("WebHost")]
    public class PageInfrastructureTests
    {
        [Fact]
        public void ParentPageKeepsStateOnTheServerAndRefusesAnotherQueryString()
        {
            var session = new PageSession();
            string page = session.Get("Infrastructure.aspx?hotel=1");
            Assert.Contains("<input type=\"hidden\" name=\"__VIEWSTATE\" id=\"__VIEWSTATE\" value=\"\" />", page);
            // Only the key field's name is matched, not its value.
            Assert.Contains("name=\"__VIEWSTATE_KEY\"", page);
            Assert.Contains("<script src=\"/js/imui.js?_ts=", page);
            Assert.Contains("if(!im_ClientFormInputValidate('Please remove the markup", page);
            Assert.Contains("url: '/SessionKeepAlive.ashx'", page);
            Assert.Contains("window.alert('Your session ends in 1 minute(s)", page);

            // Posting the button's name with its caption as value is how ASP.NET sees that button
            // as clicked.
            page = session.PostBack("Infrastructure.aspx?hotel=1", new Dictionary<string, string> { ["ctl00$cphMain$btnCheck"] = "Tokenized data" });
            Assert.Contains("Free rooms of this page: Room 101, Room 102, Room 204", page);
            // The counter reads 1 here and 2 after the next postback, so the same session object
            // must carry both requests.
            Assert.Contains("<span id=\"ctl00_cphMain_lbPostBacks\">1</span>", page);

            page = session.PostBack("Infrastructure.aspx?hotel=1", new Dictionary<string, string> { ["ctl00$cphMain$btnAlert"] = "Alert and notification" });
            Assert.Contains("imui.alerts.queue.items.push({icon:'success',title:'Reservation saved',text:'Room 204", page);
            Assert.Contains("imui.notify.show('info', 'E-mail sent to the guest',{duration:4000,dismissible:true});", page);
            Assert.Contains("<span id=\"ctl00_cphMain_lbPostBacks\">2</span>", page);

            // Same session, but hotel=2 instead of hotel=1.
            session.PostBack("Infrastructure.aspx?hotel=2", new Dictionary<string, string> { ["ctl00$cphMain$btnCheck"] = "Tokenized data" });
            // The refusal shows up as a non-200 status and a body without the room list.
            Assert.NotEqual(200, session.Status);
            Assert.DoesNotContain("Free rooms", session.Body);
        }

        [Fact]
        public void ContextPageClosesItsWindowWithTheCallback()
        {
            var session = new PageSession();
            // The callback name given here reappears inside the close call checked at the end.
            string page = session.Get("RoomEdit.aspx?id=5&callback=roomSaved");
            Assert.Contains("<span id=\"ctl00_lbCaption\">Room 5</span>", page);
            Assert.Contains("window.parent.CntxWindowLoaded('ctl00_cphMain_tbName');", page);

            // __EVENTTARGET names the confirm button, and the text box value travels with it.
            page = session.PostBack("RoomEdit.aspx?id=5&callback=roomSaved", new Dictionary<string, string>
            {
                ["__EVENTTARGET"] = "ctl00$btnConfirm", ["ctl00$cphMain$tbName"] = "Sea suite",
            });
            // The C# literal \\\" becomes \" in the page, so id 5 and "Sea suite" give
            // roomSaved(\"Room 5 renamed to Sea suite\") inside the single-quoted string.
            Assert.Contains("window.parent.CntxWindowClose('roomSaved(\\\"Room 5 renamed to Sea suite\\\")');", page);
        }
    }
}
