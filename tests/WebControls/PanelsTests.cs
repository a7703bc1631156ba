/*
 * Loads the panels page and then posts back twice, with tvMain as __EVENTTARGET and a tab index as
 * __EVENTARGUMENT. Each time it checks which tab div is rendered as active and which content
 * appears. The first postback also sends the three panels' hidden collapsed fields, and the page's
 * summary line and hidden content block show those values read back.
 */
using System.Collections.Generic;
using Xunit;

namespace Backend.Tests.WebControls
{
    /// <summary>
    /// examples/web/Panels.aspx, a tab click and the panels' collapsed state posted back.
    /// </summary>
    [Collection("WebHost")]
    public class PanelsTests
    {
        [Fact]
        public void TabClickSwitchesTheViewAndPanelsKeepTheirCollapsedState()
        {
            var session = new PageSession();
            string page = session.Get("Panels.aspx");
            Assert.Contains("<div class=\"active\" id=\"tabGuests\">Guests</div>", page);
            // The Rooms link posts argument 1.
            Assert.Contains("onclick=\"__doPostBack('tvMain','1')\">Rooms</a>", page);
            // A disabled tab renders as a plain div with no postback link.
            Assert.Contains("<div class=\"disabled\">Archive</div>", page);
            // A View with no tab caption is labelled Tab 5 and posts argument 4.
            Assert.Contains("<a id=\"viewNotes\" href=\"javascript:void(0);\" onclick=\"__doPostBack('tvMain','4')\">Tab 5</a>", page);
            Assert.Contains("<img src=\"images/pnlPrint.gif\"", page);

            // the Rooms tab clicked after collapsing the panels in the browser
            page = session.PostBack("Panels.aspx", new Dictionary<string, string>
            {
                ["__EVENTTARGET"] = "tvMain", ["__EVENTARGUMENT"] = "1",
                ["cpDetails_hf"] = "1", ["fpFrame_hiddenCollapsed"] = "true", ["mfpMenu_hs"] = "true",
            });
            // Argument 1 selected the Rooms tab.
            Assert.Contains("<div class=\"active\" id=\"tabRooms\">Rooms</div>", page);
            Assert.Contains("Rooms 101 to 120", page);
            Assert.DoesNotContain("Guest list", page);
            // The summary reports argument 1 as active tab 2, and all three panels as collapsed,
            // matching the posted fields.
            Assert.Contains("Active tab: 2; collapse panel collapsed: True; frame panel collapsed: True; menu frame panel collapsed: True", page);
            Assert.Contains("CollapsePanel changed to collapsed.", page);
            // The posted "1" in cpDetails_hf hides the panel's content block.
            Assert.Contains("id=\"cpDetails_cnt\" style=\"display:none;\"", page);
            Assert.Contains("<img src=\"/images/expand.gif\"", page);

            // a plain View in the TabView is a tab too
            page = session.PostBack("Panels.aspx", new Dictionary<string, string> { ["__EVENTTARGET"] = "tvMain", ["__EVENTARGUMENT"] = "4" });
            // Argument 4 makes the caption-less View the active tab.
            Assert.Contains("<div class=\"active\" id=\"viewNotes\">Tab 5</div>", page);
            Assert.Contains("Notes: none.", page);
        }
    }
}
