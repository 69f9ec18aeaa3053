/*
 * Tests the SSRC API requests against a local HTTP server that serves a temporary copy of
 * ssrc-data.xml. The class fixture starts that server once for all tests in SsrcApiTests and
 * publishes its address in SSRC_API_URL, where the requests find it. Completed turns the
 * event-based GetRequest into a blocking call, and Reply parses its body as XML. The tests cover
 * incremental list updates after the data file is edited, and errors from a missing page or a
 * dropped connection. They also cover best-time lookups within a seed period and UTF-8 decoding
 * when reads split characters.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using Speedskating.Data;
using Speedskating.SSRCApi;
using Xunit;

namespace Speedskating.Tests
{
    /// <summary>
    /// Starts the results-server stand-in on a free loopback port, serving a copy of its data file,
    /// and points the requests at it through SSRC_API_URL.
    /// </summary>
    public class SsrcApiServerFixture : IDisposable
    {
        /// <summary>
        /// Serves the file at DataPath until Dispose stops it.
        /// </summary>
        private readonly SsrcApi.Server server;

        public SsrcApiServerFixture()
        {
            // Each fixture works on its own copy, so edits made by tests never touch the data file
            // beside the test binaries.
            DataPath = Path.Combine(Path.GetTempPath(), "ssrc-data-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ssrc-data.xml"), DataPath);
            // Port 0 lets the operating system choose a free port; the probe is stopped again so
            // the server can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new SsrcApi.Server(port, DataPath);
            server.Start();
            // Set only after Start, so requests built from this point reach a listening server.
            Environment.SetEnvironmentVariable("SSRC_API_URL", "http://127.0.0.1:" + port + "/");
        }

        public string DataPath { get; private set; }

        public void Dispose()
        {
            // The server is stopped before its data file is deleted.
            server.Stop();
            File.Delete(DataPath);
        }
    }

    public class SsrcApiTests : IClassFixture<SsrcApiServerFixture>
    {
        private readonly SsrcApiServerFixture fixture;

        public SsrcApiTests(SsrcApiServerFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Blocks until GetRequestCompleted fires. The handler is attached before Execute so even
        /// an immediate reply is caught, and the event's Set and Wait make the handler's assignment
        /// to completed visible here. After 30 seconds the test fails instead of hanging.
        /// </summary>
        private static GetRequestCompletedArgs Completed(GetRequest request)
        {
            GetRequestCompletedArgs completed = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            request.GetRequestCompleted += args => { completed = args; done.Set(); };
            request.Execute();
            Assert.True(done.Wait(TimeSpan.FromSeconds(30)), "no reply from the stand-in");
            return completed;
        }

        private static XElement Reply(GetRequest request)
        {
            // A failed request carries an empty Data, so Parse throws and the test fails there.
            return XElement.Parse(Completed(request).Data);
        }

        [Fact]
        public void ListRequestsFillListsAndThenBringOnlyChanges()
        {
            CountryList countries = new CountryList();
            // An empty list's LastID asks for every country; afterwards it is the highest id
            // received, 4.
            countries.FromXML(Reply(new CountryListRequest(countries.LastID)));
            Assert.Equal(new[] { "NED", "NOR", "CAN", "GER" }, countries.Select(c => c.Abbrev));
            Assert.Equal(4, countries.LastID);

            TrackList tracks = new TrackList();
            tracks.FromXML(Reply(new TrackListRequest(tracks.LastUpdated, tracks.LastID)));
            Assert.Equal("Calgary", tracks[3].Location);
            Assert.Equal(4, tracks.Count());
            // LastUpdated takes the latest change time in the reply and feeds the next incremental
            // request.
            Assert.Equal(new DateTime(2025, 2, 1, 8, 0, 0), tracks.LastUpdated);

            SkaterList skaters = new SkaterList(new AgeClass(), new DateTime(2011, 2, 5));
            skaters.FromXML(Reply(new SkaterListRequest(skaters.LastUpdated, skaters.LastID)));
            Assert.Equal(6, skaters.Count());
            Assert.Equal(6u, skaters.LastID);
            Assert.Equal("Hoekstra", skaters[4].FamilyName);
            Assert.Equal("2", skaters[4].Suffix);
            Assert.Null(skaters[5].DateOfBirth);

            XElement data = XElement.Load(fixture.DataPath);
            // The data file is edited on disk while the server runs; the next reply reflects the
            // edit, so each request reads the file afresh.
            data.Elements("skater").Single(s => (string)s.Attribute("id") == "4").SetAttributeValue("changed", "2026-01-02 03:04:05");
            data.Elements("skater").Single(s => (string)s.Attribute("id") == "4").SetAttributeValue("familyname", "Hoekstra-Bos");
            data.Add(new XElement("skater", new XAttribute("id", 7), new XAttribute("familyname", "Kuipers"), new XAttribute("givenname", "Sanne"),
                new XAttribute("suffix", ""), new XAttribute("country", "NED"), new XAttribute("gender", "f"), new XAttribute("changed", "2026-01-02 03:04:05")));
            data.Save(fixture.DataPath);

            // Asked with the current LastUpdated and LastID, the server returns only the edited
            // skater 4 and the new skater 7.
            XElement changes = Reply(new SkaterListRequest(skaters.LastUpdated, skaters.LastID));
            Assert.Equal(new[] { "4", "7" }, changes.Elements("skater").Select(s => s.Element("id").Value));
            // Merging updates skater 4 in place and appends skater 7, so the count goes from 6 to
            // 7 and LastID to 7.
            skaters.FromXML(changes);
            Assert.Equal(7, skaters.Count());
            Assert.Equal("Hoekstra-Bos", skaters[4].FamilyName);
            Assert.Equal(7u, skaters.LastID);
            SkaterListRequest again = new SkaterListRequest(skaters.LastUpdated, skaters.LastID);
            // After the merge nothing is newer, so the reply has no skater elements.
            Assert.Empty(Reply(again).Elements("skater"));
            // A second Execute of the same request gets a reply of its own.
            Assert.Empty(Reply(again).Elements("skater"));
        }

        [Fact]
        public void FailedRequestsComplete()
        {
            // An error status from the server completes the request with that error.
            GetRequestCompletedArgs notFound = Completed(new GetRequest("unknown.php"));
            // The missing page returns an error status, which arrives as a WebException with Data
            // left empty.
            Assert.IsType<WebException>(notFound.Error);
            Assert.Equal("", notFound.Data);

            // A connection that drops in the middle of the reply completes it with the error too.
            TcpListener dropping = new TcpListener(IPAddress.Loopback, 0);
            dropping.Start();
            Thread server = new Thread(() =>
            {
                using (TcpClient client = dropping.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream);
                    // Reads the request headers up to the blank line, so the reply is sent only
                    // after the whole request has arrived.
                    while (reader.ReadLine() != "") { }
                    // A chunked reply with one 9-byte chunk, "<skaters>", then the socket closes
                    // without the closing zero-length chunk, leaving the body incomplete.
                    byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nTransfer-Encoding: chunked\r\n\r\n9\r\n<skaters>\r\n");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            server.Start();
            string saved = Environment.GetEnvironmentVariable("SSRC_API_URL");
            // The fixture's URL is shared with the other tests in the class, so it is restored in
            // finally.
            Environment.SetEnvironmentVariable("SSRC_API_URL", "http://127.0.0.1:" + ((IPEndPoint)dropping.LocalEndpoint).Port + "/");
            try
            {
                GetRequestCompletedArgs dropped = Completed(new GetRequest("skater_list.php", "", 4));
                Assert.NotNull(dropped.Error);
                Assert.Equal("", dropped.Data);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SSRC_API_URL", saved);
                // Join waits until the thread has sent its reply and closed the client, then the
                // listener is stopped.
                server.Join();
                dropping.Stop();
            }
        }

        [Fact]
        public void BestTimesRequestFillsSeedTimesWithinSeedPeriod()
        {
            TrackList tracks = new TrackList();
            tracks.FromXML(Reply(new TrackListRequest()));
            // Seed times are taken only from races within this period.
            DateTime seedStart = new DateTime(2010, 7, 1), seedEnd = new DateTime(2011, 1, 31);

            Participant anouk = new Participant(1, 0, "Veldkamp", "Anouk", "", "NED", null, 0, "");
            // The track list resolves each time's location name; no 1500m time falls in the
            // period, so that time stays empty.
            anouk.SeedTimes.FromXML(Reply(new BestTimesRequest(1, seedStart, seedEnd)), tracks);
            Assert.Equal("38.50", anouk.SeedTimes.m500.Time);
            Assert.Equal("Heerenveen", anouk.SeedTimes.m500.Location);
            Assert.Equal("27 December 2010", anouk.SeedTimes.m500.Date);
            Assert.Equal("National Championships", anouk.SeedTimes.m500.Name);
            Assert.Equal("1:16.95", anouk.SeedTimes.m1000.Time);
            Assert.Equal("Hamar", anouk.SeedTimes.m1000.Location);
            Assert.Equal("", anouk.SeedTimes.m1500.Time);

            // With the extra true argument the server returns different times, 38.90 and 1:17.30,
            // which replace the earlier ones.
            anouk.SeedTimes.FromXML(Reply(new BestTimesRequest(1, seedStart, seedEnd, true)), tracks);
            Assert.Equal("38.90", anouk.SeedTimes.m500.Time);
            Assert.Equal("1:17.30", anouk.SeedTimes.m1000.Time);

            Participant elodie = new Participant(3, 0, "Tremblay", "Élodie", "", "CAN", null, 0, "");
            elodie.SeedTimes.FromXML(Reply(new BestTimesRequest(3, seedStart, seedEnd)), tracks);
            Assert.Equal("59.80", elodie.SeedTimes.m500.Time);
        }

        [Fact]
        public void MultiByteCharactersSurviveReadsThatSplitThem()
        {
            // A one-byte read buffer splits every multi-byte UTF-8 character across two reads.
            XElement reply = Reply(new GetRequest("skater_list.php", "", 1));
            // Built without a reference date, since this test reads only the names.
            SkaterList skaters = new SkaterList(new AgeClass());
            skaters.FromXML(reply);
            // "ø" and "ü" each take two bytes in UTF-8, so intact names show that the decoder
            // carries a partial character across reads.
            Assert.Equal("Bjørnstad", skaters[2].FamilyName);
            Assert.Equal("Søren", skaters[2].GivenName);
            Assert.Equal("Müller", skaters[5].FamilyName);
        }
    }
}
