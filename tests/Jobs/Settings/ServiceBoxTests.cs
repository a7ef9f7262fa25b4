/*
 * Drives the app through the about page's customer support and suggestion forms and checks what a
 * local ServiceBox server stores for each form sent. Each test opens a demo company and starts a
 * StandIn, then passes the StandIn's environment to HostRun.Run so the app posts to that server.
 * After the run, the test inspects the single message folder under StandIn.Output. The support
 * test turns on switch #1 and expects DATA.ZIP beside form.xml, while the suggestion test expects
 * form.xml alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using ServiceBoxServer;
using Xunit;

namespace ralsaLio.Tests.Jobs.SettingsArea
{
    /// <summary>
    /// The support message and the suggestion from the about page, sent to the ServiceBox stand-in
    /// that the test starts (the app reaches it through SERVICEBOX_URL): what the stand-in stores,
    /// and a form with an empty required field that is not sent.
    /// </summary>
    public class ServiceBoxTests
    {
        [Fact]
        public void SupportMessageWithTheDatabaseIsStoredByTheServiceBox()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var box = new StandIn())
            {
                var screens = HostRun.Run(data.Path, box.Environment, "tap menu", "tap " + Strings.About, "tap " + Strings.CustomerSupport,
                    "type #2 Jan Novák", "type #3 jan@example.cz", "type #6 Nejde tisk.", "tap switch #1", "tap " + Strings.Send);

                // screens[0] is the start screen and screens[i] the one after the i-th command, so
                // index 3 follows the tap on customer support and index 8 the tap on Send.
                Assert.Contains("(ServiceBoxPage)", screens[3]);
                Assert.Contains(Strings.ServiceBoxSuccess, screens[8]);
                // Single fails unless exactly one message folder was stored, so a second or
                // missing send fails the test here.
                string message = Directory.GetDirectories(box.Output).Single();
                XElement form = XElement.Load(Path.Combine(message, "form.xml"));
                // The element is matched by local name, so the form's XML namespace does not
                // affect the lookup.
                Assert.Equal("Nejde tisk.", form.Elements().Single(e => e.Name.LocalName == "Message").Value);
                using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(message, "DATA.ZIP")))
                {
                    var names = zip.Entries.Select(e => e.Name).ToList();
                    Assert.Contains("appinfo.txt", names);
                    Assert.Contains("deviceinfo.txt", names);
                    // ZipArchiveEntry.Name drops any folder path, so the database is expected by
                    // its bare file name.
                    Assert.Contains(Path.GetFileName(CompanyUnitFixture.CompanyDatabase(data.Path)), names);
                }
            }
        }

        [Fact]
        public void SuggestionIsSentOnlyWhenItsRequiredFieldsAreFilled()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var box = new StandIn())
            {
                // The first Send comes before field #6 is typed, so screens[6] shows the page with
                // Send disabled; the second Send, at index 8, follows the filled field.
                var screens = HostRun.Run(data.Path, box.Environment, "tap menu", "tap " + Strings.About, "tap " + Strings.SendingSuggestion,
                    "type #2 Jan Novák", "type #3 jan@example.cz", "tap " + Strings.Send, "type #6 Hledání podle kódu", "tap " + Strings.Send);

                Assert.Contains("(SuggestionPage)", screens[6]);
                Assert.Contains("[" + Strings.Send + "] (disabled)", screens[6]);
                Assert.Contains(Strings.ServiceBoxSuccess, screens[8]);
                string message = Directory.GetDirectories(box.Output).Single();
                // Exactly one file, form.xml, is allowed, so a suggestion carrying a DATA.ZIP
                // would fail.
                Assert.Equal(new[] { "form.xml" }, Directory.GetFiles(message).Select(Path.GetFileName));
                Assert.Contains("Hledání podle kódu", File.ReadAllText(Path.Combine(message, "form.xml")));
            }
        }

        /// <summary>
        /// The stand-in on a free port, storing into a folder of its own.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly ServiceBoxStandInServer server;

            public StandIn()
            {
                // Port 0 makes the system pick a free loopback port, and the listener is stopped
                // right away so the server can bind that port itself.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                // Output is already set here, because auto-property initializers run before the
                // constructor body.
                server = new ServiceBoxStandInServer(port, Output);
                server.Start();
                Environment = new Dictionary<string, string> { ["SERVICEBOX_URL"] = $"http://127.0.0.1:{port}/" };
            }

            /// <summary>
            /// The "N" format gives 32 hex digits with no hyphens, so each instance gets its own
            /// folder name.
            /// </summary>
            public string Output { get; } = Path.Combine(Path.GetTempPath(), "servicebox-" + Guid.NewGuid().ToString("N"));

            public Dictionary<string, string> Environment { get; }

            public void Dispose()
            {
                // The server is disposed before its folder is deleted; the recursive delete
                // removes every stored message folder with it.
                server.Dispose();
                Directory.Delete(Output, true);
            }
        }
    }
}
