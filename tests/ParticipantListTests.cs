/*
 * Tests for the participant-list program: the on-disk list cache round trip, change detection in
 * OriginalCompetitionInfo, and whether the compiled XAML resources hold the main window. Each test
 * builds its own skaters, tracks and countries in memory. The cache test points XDG_DATA_HOME at a
 * throwaway folder and restores it in finally. That variable is process-wide, so other code sees
 * the redirect only while this test runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using ParticipantList;
using Speedskating.Data;
using Xunit;

namespace Speedskating.Tests
{
    public class ParticipantListTests
    {
        [Fact]
        public void ListCacheWritesReadsAndClears()
        {
            // The cache lies under the local application data folder, which Mono takes from
            // XDG_DATA_HOME; a temporary folder keeps the user's own cache untouched.
            string home = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N"));
            // Kept so finally can restore the variable even when an assertion throws; if it was
            // unset, setting null removes it again.
            string saved = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                SkaterList skaters = new SkaterList(new AgeClass(), new DateTime(2011, 2, 5));
                skaters.Add(10, "Smit", "Anna", "", "NED", 0, new DateTime(1995, 3, 1));
                // The second skater has a suffix and a null date of birth, so the round trip also
                // covers the optional fields.
                skaters.Add(11, "Berg", "Jan", "2", "NOR", 1, null);
                TrackList tracks = new TrackList();
                tracks.Add(1, "Heerenveen");
                tracks.Add(3, "Calgary");
                CountryList countries = new CountryList();
                countries.Add(1, "NED", "Netherlands");
                countries.Add(2, "NOR", "Norway");

                ListCache.Write(skaters, tracks, countries);
                string folder = Path.Combine(home, "SSRC_ParticipantList");
                // Write is expected to leave exactly one file for each of the three lists in the
                // SSRC_ParticipantList folder.
                Assert.Equal(3, Directory.GetFiles(folder).Length);

                // Fresh, empty lists show that Read fills them from disk rather than reusing the
                // objects written.
                SkaterList skaters2 = new SkaterList(new AgeClass(), new DateTime(2011, 2, 5));
                TrackList tracks2 = new TrackList();
                CountryList countries2 = new CountryList();
                ListCache.Read(skaters2, tracks2, countries2);
                // Comparing ToXML strings in order checks every serialized field and the item
                // order without needing equality on the item types.
                Assert.Equal(skaters.Select(s => s.ToXML().ToString()), skaters2.Select(s => s.ToXML().ToString()));
                Assert.Equal(tracks.Select(t => t.ToXML().ToString()), tracks2.Select(t => t.ToXML().ToString()));
                Assert.Equal(countries.Select(c => c.ToXML().ToString()), countries2.Select(c => c.ToXML().ToString()));
                // Checked on the reloaded list, which was built with the same AgeClass and
                // reference date as the one written.
                Assert.Equal("LB1", skaters2[10].AgeClass);

                ListCache.Clear();
                // GetFiles throws on a missing directory, so this also requires Clear to empty the
                // folder rather than delete it.
                Assert.Empty(Directory.GetFiles(folder));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", saved);
                // The Exists guard covers a Write that failed before creating anything; the
                // recursive delete removes the cache folder with it.
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }

        [Fact]
        public void CompetitionModifiedTracksEachKindOfChange()
        {
            // The skaters are shared by every case, while each change gets its own Competition.
            SkaterList skaters = new SkaterList(new AgeClass(), new DateTime(2011, 2, 5));
            skaters.Add(10, "Smit", "Anna", "", "NED", 0, new DateTime(1995, 3, 1));
            skaters.Add(11, "Berg", "Jan", "", "NOR", 1, null);

            // Each action alters exactly one thing, from plain fields to a distance flag and
            // membership of either gender list, so a field the comparison misses fails its own
            // case.
            List<Action<Competition>> changes = new List<Action<Competition>>
            {
                c => c.Name = "Other",
                c => c.Location = "Inzell",
                c => c.StartDate = c.StartDate.AddDays(1),
                c => c.EndDate = c.EndDate.AddDays(1),
                c => c.SeedStart = c.SeedStart.AddDays(-1),
                c => c.ISU = true,
                c => c.LadiesDistances.m500 = false,
                c => c.MensDistances[Speedskating.Data.Speedskating.Distance.m10000] = false,
                c => c.Men.RaceNumberStart = 50,
                c => c.Ladies.Add(skaters[10]),
                c => c.Men.Remove(11),
            };
            foreach (Action<Competition> change in changes)
            {
                // Rebuilt per case so earlier changes cannot leak in; the name and one man are set
                // before the snapshot, so changes are measured against non-default state.
                Competition c = new Competition(skaters);
                c.Name = "Cup";
                c.Men.Add(skaters[11]);
                OriginalCompetitionInfo snapshot = new OriginalCompetitionInfo(c);
                // Without this, a snapshot that always reported a change would still pass the
                // check after the change.
                Assert.False(snapshot.CompetitionModified(c));
                change(c);
                Assert.True(snapshot.CompetitionModified(c));
            }
        }

        [Fact]
        public void StartupUriFindsMainWindowResource()
        {
            // App.xaml's StartupUri "MainWindow.xaml" resolves against the application's root.
            Assembly assembly = typeof(ListCache).Assembly;
            List<string> names = new List<string>();
            // WPF compiles XAML pages to BAML and stores them in the assembly's
            // "<name>.g.resources" resource, keyed by the page path in lower case.
            using (Stream stream = assembly.GetManifestResourceStream("ParticipantList.g.resources"))
            using (ResourceReader reader = new ResourceReader(stream))
            {
                foreach (DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);
            }
            Assert.Contains("mainwindow.baml", names);
        }
    }
}
