/*
 * Runs the inputs example page through a session that keeps its state between requests. The first
 * GET checks each control's setup script; the note-length script is then executed in node, and
 * every WebResource.axd URL on the page is fetched. A post-back checks the values echoed back, and
 * view and print modes are checked for static rendering. A fresh session posts an invalid date to
 * show that the page still answers and keeps the typed text.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Backend.Tests.WebControls
{
    /// <summary>
    /// examples/web/Inputs.aspx, the input controls in edit, read-only and print mode.
    /// </summary>
    [Collection("WebHost")]
    public class InputControlsTests
    {
        [Fact]
        public void ControlsPostBackTheirValuesAndRenderStaticInViewAndPrintMode()
        {
            var session = new PageSession();
            string page = session.Get("Inputs.aspx");
            Assert.Contains("Calendar.setup({inputField:\"calArrival\",button:\"calArrival_trg\"", page);
            Assert.Contains("$('#csdCheckIn_tb').flatpickr({", page);
            Assert.Contains("new AjaxSearch($('#asGuest_tbSearch')", page);
            Assert.Contains("$('#cpRoomColor').minicolors(", page);
            Assert.Contains("new QRCode(document.getElementById(\"qrBooking\")", page);
            // the Note box's length script, run by node, cuts a note without line breaks to 40 characters
            string limit = Regex.Match(page, @"function htTextAreaMaxLen[\s\S]*?return false;\s*}").Value;
            // Needs node on the PATH; the script goes in through standard input and the printed
            // length is the only output read.
            var node = new ProcessStartInfo("node") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process process = Process.Start(node))
            {
                // A 60-character value with a limit of 40 must come out 40 characters long.
                process.StandardInput.Write(limit + " var box = { value: 'x'.repeat(60) }; htTextAreaMaxLen(box, 40); console.log(box.value.length);");
                process.StandardInput.Close();
                Assert.Equal("40", process.StandardOutput.ReadToEnd().Trim());
            }
            // the scripts and styles the controls register are served from the assemblies
            var resources = Regex.Matches(page, "(?:src|href)=\"/(WebResource\\.axd\\?[^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value.Replace("&amp;", "&")).ToList();
            // Several controls register scripts and styles, so at least ten resource URLs are
            // expected.
            Assert.True(resources.Count >= 10);
            // A second session fetches the resources, leaving the first one's state for the
            // post-back.
            var browser = new PageSession();
            string scripts = "";
            foreach (string resource in resources)
            {
                scripts += browser.Get(resource);
                // Status holds only the last request's result, so it is checked after each fetch.
                Assert.Equal(200, browser.Status);
            }
            Assert.Contains("Calendar.setup = function", scripts);
            Assert.Contains("AjaxSearch.prototype.search", scripts);
            // the minicolors style names its sprite by the sprite's resource URL
            Assert.Matches("\\.minicolors-sprite \\{\\s*background-image: url\\(/WebResource\\.axd\\?d=", scripts);

            // Keys are form field names, in which $ joins a child control's name to its parent's,
            // as ASP.NET names them.
            page = session.PostBack("Inputs.aspx", new Dictionary<string, string>
            {
                ["btnSave"] = "Save", ["asGuest$hidItemID"] = "4", ["asGuest$hidItemText"] = "David Novotny",
                ["cpRoomColor"] = "#ff0000", ["tbPassword"] = "Secret2026", ["ftbGuest"] = "Bob Svoboda",
            });
            Assert.Contains("guest: Bob Svoboda;", page);
            // The search control's value is built from its two hidden fields, text and ID.
            Assert.Contains("search: David Novotny (4); colour: #ff0000; password valid: True;", page);
            Assert.Contains("var qrBooking_cnt = new QRCode", page);

            // In view mode, values render as plain text and the calendar trigger is left out.
            string view = session.Get("Inputs.aspx?mode=view");
            Assert.Contains("<td><span>Alice Novak</span></td>", view);
            Assert.Contains("<td>yes</td>", view);
            Assert.Contains("<td>Towels, Late check-out</td>", view);
            Assert.DoesNotContain("fcalDeparture_trg", view);

            // Print mode drops the calendar scripts and leaves only static text.
            string print = session.Get("Inputs.aspx?mode=print");
            Assert.DoesNotContain("Calendar.setup", print);
            Assert.Contains("<span class=\"\">Late arrival</span>", print);

            // a mistyped date comes back in its box instead of failing the page
            var typo = new PageSession();
            // The GET first gives the new session the page state that the post-back sends.
            typo.Get("Inputs.aspx");
            page = typo.PostBack("Inputs.aspx", new Dictionary<string, string> { ["calArrival"] = "31.31.2026" });
            Assert.Equal(200, typo.Status);
            // The invalid text is rendered back into its box rather than failing the page.
            Assert.Contains("value=\"31.31.2026\"", page);
        }
    }
}
