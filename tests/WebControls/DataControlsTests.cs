using System.Collections.Generic;
using Xunit;

namespace Backend.Tests.WebControls
{
    /// <summary>
    /// examples/web/Data.aspx, the data controls bound to the page's reservations.
    /// </summary>
    [Collection("WebHost")]
    public class DataControlsTests
    {
        [Fact]
        public void GridsColumnsAndListsRenderTheDataAndKeepTheirKeysOverPostBack()
        {
            var session = new PageSession();
            string page = session.Get("Data.aspx");

            // cssDataGrid: default text of BoundColumnDef, value text of BoundColumnDefVal, ellipsis, money classes
            Assert.Contains("<td>(not assigned)</td>", page);
            Assert.Contains("<td class=\"zero\">none</td>", page);
            Assert.Contains("<td>not yet</td>", page);
            Assert.Contains("<td title=\"Late arrival after midnight, please keep the key at the reception desk\">Late arrival after \u2026</td>", page);
            Assert.Contains("class=\"negative\">-45", page);
            // cssDataGrid: generated columns follow the declared one; the separator goes before the bottom pager
            string paged = page.Substring(page.IndexOf("id=\"dgPaged\""));
            Assert.Contains("<td>Alice Novak</td><td>1</td><td>Alice Novak</td>", paged);
            Assert.Contains(">End of the page</td>", paged);
            Assert.Contains("<a href=\"javascript:__doPostBack(&#39;dgPaged$", paged);
            // DynamicGridView: the mask of the checked columns leaves Note out
            string dynamic = page.Substring(page.IndexOf("id=\"dgvDynamic\""));
            Assert.Contains("<th scope=\"col\">Guest</th><th scope=\"col\">Room</th><th scope=\"col\">Price</th>", dynamic);
            Assert.DoesNotContain("<th scope=\"col\">Note</th>", dynamic);
            Assert.Contains("<a href=\"/rooms/204\">204</a>", dynamic);
            // GroupDropDownList groups and htDropDownList dividers
            Assert.Contains("<optgroup label=\"Second floor\">", page);
            Assert.Contains("<optgroup label=\"Breakfast\"><option value=\"1\">Continental</option>", page);
            Assert.Contains("title=\"House rules and the cancellation policy\"", page);

            page = session.PostBack("Data.aspx", new Dictionary<string, string>
            {
                ["btnShow"] = "Show", ["gddRooms"] = "204", ["ddBoard"] = "3", ["cblColumns$0"] = "1", ["cblColumns$2"] = "4",
            });
            Assert.Contains("Room: Room 204 (204); board: Dinner; keys of the repeater: 1, 2, 3", page);
            dynamic = page.Substring(page.IndexOf("id=\"dgvDynamic\""));
            Assert.Contains("<th scope=\"col\">Guest</th><th scope=\"col\">Note</th></tr>", dynamic.Replace("\n", "").Replace("\t", "").Replace("\r", ""));
        }
    }
}
