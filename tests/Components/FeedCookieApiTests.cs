/*
 * Three xUnit tests of web components. An Atom feed is built and its generated XML read back.
 * Login cookie users make a round trip through LoginCookieSerializer. APIClientBase is called
 * against a local HttpListener, where ServeOnce is started before each client call so a listener
 * task is already waiting when the request comes, and the task's result tells what the server
 * received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using cz.ZentaVia.Web;
using cz.ZentaVia.Web.Components;
using cz.ZentaVia.Web.DataBags;
using cz.ZentaVia.Web.RSS;
using Xunit;

namespace Backend.Tests.Components
{
    public class FeedCookieApiTests
    {
        [Fact]
        public void AtomFeedIsGeneratedWithItsEntriesAndLinks()
        {
            Atom10 feed = new Atom10("urn:example:news", "News");
            feed.Author = new AuthorEntry("Reception", "reception@example.test");
            feed.AddLink("self", "application/atom+xml", "http://127.0.0.1/Feed.aspx");
            feed.AddEntry("urn:example:news:1", "Pool opened").Summary = "The pool is open again.";
            feed.AddEntry("urn:example:news:2", "New menu");

            XNamespace atom = "http://www.w3.org/2005/Atom";
            // TrimStart drops a leading byte order mark, if the generator writes one, so
            // XDocument.Parse starts at the XML itself; every element is looked up in the Atom
            // namespace, as the first assertion requires of the root.
            XElement root = XDocument.Parse(RssXmlGenerator.Generate(feed).TrimStart('\uFEFF')).Root;

            Assert.Equal(atom + "feed", root.Name);
            Assert.Equal("News", root.Element(atom + "title").Value);
            Assert.Equal("http://127.0.0.1/Feed.aspx", root.Element(atom + "link").Attribute("href").Value);
            // Entries are expected in the order AddEntry was called; only the first was given a
            // Summary, which the next assertion reads through the first entry element.
            Assert.Equal(new[] { "Pool opened", "New menu" }, root.Elements(atom + "entry").Select(it => it.Element(atom + "title").Value));
            Assert.Equal("The pool is open again.", root.Element(atom + "entry").Element(atom + "summary").Value);
        }

        [Fact]
        public void LoginCookieUsersComeBackAsTheyWereWritten()
        {
            List<CookieUser> users = new List<CookieUser>
            {
                new CookieUser { UserName = "jnovak", FriendlyName = "Jan Novák", AvatarName = "jn.png" },
                new CookieUser { UserName = "petra", FriendlyName = "Petra", AvatarName = "" }
            };

            // DeserializeUsers turns the list into one string, and each ';'-separated piece passed
            // to SerializeUser must give one user back, so the order and all three fields, the
            // empty AvatarName included, survive the trip.
            string cookie = LoginCookieSerializer.DeserializeUsers(users);
            CookieUser[] read = cookie.Split(';').Select(LoginCookieSerializer.SerializeUser).ToArray();

            Assert.Equal(users.Select(it => it.UserName + "/" + it.FriendlyName + "/" + it.AvatarName), read.Select(it => it.UserName + "/" + it.FriendlyName + "/" + it.AvatarName));
            // A piece such as "only|two" must give null instead of a user.
            Assert.Null(LoginCookieSerializer.SerializeUser("only|two"));
        }

        /// <summary>
        /// Sent by Post and read back by Post and Get; Value is decimal, so the 21.0 of the fixed
        /// answer equals 21m.
        /// </summary>
        public class Rate
        {
            public string Code { get; set; }
            public decimal Value { get; set; }
        }

        /// <summary>
        /// A JSON endpoint on 127.0.0.1 answering one request: echoes the posted body or a GET
        /// with its path and LicenseToken header, or answers 500 for paths ending in "fail"
        /// </summary>
        private static Task<string> ServeOnce(HttpListener listener)
        {
            return Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // When no LicenseToken header is sent the last part is empty, which leaves a
                // trailing space after the path.
                string seen = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Request.Headers["LicenseToken"];
                if (context.Request.Url.AbsolutePath.EndsWith("fail")) context.Response.StatusCode = 500;
                // A request without a body, such as a GET, gets the fixed rate; a 500 answer still
                // carries a JSON body.
                byte[] answer = Encoding.UTF8.GetBytes(body.Length > 0 ? body : "{\"Code\":\"VAT\",\"Value\":21.0}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                return seen;
            });
        }

        [Fact]
        public void ApiClientPostsAndGetsJsonAndReportsAFailedCall()
        {
            // A port from 18000 to 18999, picked at random to make a clash with another listener
            // less likely.
            int port = 18000 + new Random().Next(1000);
            using (HttpListener listener = new HttpListener())
            {
                // The prefix only takes paths below /api/; the client gets the same base without
                // the trailing slash, and the test expects it to reach /api/echo.
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
                listener.Start();
                APIClientBase client = new APIClientBase("http://127.0.0.1:" + port + "/api");

                Task<string> served = ServeOnce(listener);
                Rate posted = client.Post<Rate>("echo", new Rate { Code = "Reduced", Value = 12.5m }, "token-1");
                Assert.Equal("POST /api/echo token-1", served.Result);
                Assert.Equal("Reduced", posted.Code);
                Assert.Equal(12.5m, posted.Value);

                served = ServeOnce(listener);
                Rate got = client.Get<Rate>("rate");
                // Get is called without a token, so the expected text ends in the empty header
                // part.
                Assert.Equal("GET /api/rate ", served.Result);
                Assert.Equal(21m, got.Value);

                served = ServeOnce(listener);
                // The 500 answer for a path ending in "fail" must come out as an
                // ApplicationException whose message names the called path.
                ApplicationException error = Assert.Throws<ApplicationException>(() => client.Get<Rate>("fail"));
                Assert.Contains("/api/fail", error.Message);
                // Waits for the listener task to finish before the listener is disposed.
                served.Wait();
            }
        }
    }
}
