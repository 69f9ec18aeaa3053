/*
 * Exercises the Speedskating.Data types through xUnit facts. The facts cover a competition written
 * with ToXML and rebuilt from that XML against the same skater register, race-number assignment in
 * a Participants list, age classes under both rule types and when data is loaded, and best times
 * read from a besttimes reply. Each fact builds its own objects, mostly from Register and the
 * fixed CompetitionDate, so no state passes between facts.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Speedskating.Data;
using Xunit;

namespace Speedskating.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Both the register and the competitions use this date to work out age classes, so the
        /// expected classes below do not depend on when the tests run.
        /// </summary>
        private static readonly DateTime CompetitionDate = new DateTime(2011, 2, 5);

        /// <summary>
        /// Skater 10 (born 1995-03-01) ends up among the ladies and skater 11 (born 1980-08-01)
        /// among the men, and later facts look both up by these ids.
        /// </summary>
        private static SkaterList Register()
        {
            SkaterList skaters = new SkaterList(new AgeClass(), CompetitionDate);
            skaters.Add(10, "Smit", "Anna", "", "NED", 0, new DateTime(1995, 3, 1));
            skaters.Add(11, "Berg", "Jan", "", "NOR", 1, new DateTime(1980, 8, 1));
            return skaters;
        }

        [Fact]
        public void CompetitionSurvivesXmlRoundTrip()
        {
            SkaterList skaters = Register();
            Competition c = new Competition(skaters);
            c.Name = "Cup";
            c.Location = "Thialf";
            c.StartDate = CompetitionDate;
            c.EndDate = CompetitionDate.AddDays(1);
            c.SeedStart = new DateTime(2010, 7, 1);
            c.SeedEnd = new DateTime(2011, 1, 31);
            c.ISU = true;
            c.LadiesDistances.m3000 = false;
            c.MensDistances.m10000 = false;
            c.Men.RaceNumberStart = 100;

            // The entry's Country is changed after the skater joins, and the assert further down
            // expects the register to keep NED, so entries do not write back to the register.
            c.Ladies.Add(skaters[10]);
            c.Ladies[10].Country = "BEL";
            // A suffix cleared to null in an editor can be set again, in the entry and the register.
            c.Ladies[10].Suffix = null;
            c.Ladies[10].Suffix = "B";
            skaters.Add(12, "Dekker", "Kim", null, "NED", 0, null);
            skaters.Update(12, "Dekker", "Kim", "2", "NED", 0, null);
            c.Men.Add(skaters[11]);
            Participant guest = c.CreateNewParticipant(true);
            guest.FamilyName = "Guest";
            guest.GivenName = "Piet";
            guest.Country = "GER";
            guest.DateOfBirth = new DateTime(1990, 1, 2);
            c.Men.Add(guest);

            // The rebuilt competition shares the register with the original, so only the entry
            // data that ToXML wrote can make the asserts below pass.
            Competition d = new Competition(skaters, c.ToXML());

            Assert.Equal("Cup", d.Name);
            Assert.Equal("Thialf", d.Location);
            Assert.Equal(CompetitionDate, d.StartDate);
            Assert.Equal(CompetitionDate.AddDays(1), d.EndDate);
            Assert.Equal(new DateTime(2010, 7, 1), d.SeedStart);
            Assert.Equal(new DateTime(2011, 1, 31), d.SeedEnd);
            Assert.True(d.ISU);
            Assert.False(d.LadiesDistances.m3000);
            Assert.True(d.LadiesDistances.m5000);
            Assert.False(d.MensDistances.m10000);
            Assert.Equal(100, d.Men.RaceNumberStart);

            Participant anna = d.Ladies[10];
            Assert.Equal("BEL", anna.Country);
            Assert.Equal("B", anna.Suffix);
            Assert.Equal("2", skaters[12].Suffix);
            Assert.Equal("Smit", anna.FamilyName);
            // With no RaceNumberStart set for the ladies, the only lady gets race number 1.
            Assert.Equal(1, anna.RaceNumber);
            Assert.Equal("NED", skaters[10].Country);

            // The men start at 100, so Berg (added first) gets 100 and the guest gets 101, in the
            // order they were added.
            Assert.Equal(100, d.Men[11].RaceNumber);
            // The guest was never in the register, and after reloading it is found only through
            // the NEW_SKATER_FLAG bit of its SkaterId.
            Participant piet = d.Men.Single(p => (p.SkaterId & Competition.NEW_SKATER_FLAG) != 0);
            Assert.Equal("Guest", piet.FamilyName);
            Assert.Equal("Piet", piet.GivenName);
            Assert.Equal("GER", piet.Country);
            Assert.Equal(1, piet.Male);
            Assert.Equal(new DateTime(1990, 1, 2), piet.DateOfBirth);
            Assert.Equal(101, piet.RaceNumber);
        }

        [Fact]
        public void RaceNumbersRejectDuplicatesFillGapsAndRenumber()
        {
            Participants ps = new Participants(new AgeClass(), CompetitionDate, 1);
            Participant a = new Participant(1, 0, "A", "a", "", "NED", null, 0, "");
            Participant b = new Participant(2, 0, "B", "b", "", "NED", null, 0, "");
            Participant c = new Participant(3, 0, "C", "c", "", "NED", null, 0, "");
            ps.Add(a);
            ps.Add(b);
            ps.Add(c);
            Assert.Equal(new ushort[] { 1, 2, 3 }, ps.Select(p => p.RaceNumber));

            // Giving c the number a already holds must throw, name a as the holder and leave c at
            // 3.
            RaceNumberDuplicateException x = Assert.Throws<RaceNumberDuplicateException>(() => ps.AssignRaceNumber(c, 1));
            Assert.Same(a, x.Participant);
            Assert.Equal(3, c.RaceNumber);

            // Entry 2 is b, whose id and race number are both 2. The next skater added is expected
            // to take the freed number 2 rather than 4.
            ps.Remove(2);
            Participant d = new Participant(4, 0, "D", "d", "", "NED", null, 0, "");
            ps.Add(d);
            Assert.Equal(2, d.RaceNumber);

            // Setting a new start renumbers every entry from it, so three entries become 10, 11
            // and 12 in enumeration order.
            ps.RaceNumberStart = 10;
            Assert.Equal(new ushort[] { 10, 11, 12 }, ps.Select(p => p.RaceNumber));
        }

        [Fact]
        public void AgeClassesFollowRulesType()
        {
            AgeClass ac = new AgeClass();
            DateTime born1980 = new DateTime(1980, 8, 1);
            Assert.Equal("LB1", ac.ClassString(new DateTime(1995, 3, 1), false, CompetitionDate));
            Assert.Equal("MSA", ac.ClassString(born1980, true, CompetitionDate));
            // The same skater born 1980 is MSA on 2011-02-05 but MSB two years later, so the class
            // depends on the date passed in.
            Assert.Equal("MSB", ac.ClassString(born1980, true, CompetitionDate.AddYears(2)));
            // Without a birth date, only the gender part of the class is known.
            Assert.Equal("L?", ac.ClassString(null, false, CompetitionDate));
            Assert.True(ac.IsJunior(new DateTime(1995, 3, 1), CompetitionDate));
            Assert.False(ac.IsJunior(null, CompetitionDate));

            SkaterList skaters = new SkaterList(ac, CompetitionDate);
            skaters.FromXML(Register().ToXML());
            Assert.Equal("MSA", skaters[11].AgeClass);

            // Changing the rules after loading must change the class the loaded skaters report,
            // without loading them again: M30 now and M35 five years later. The junior lady stays
            // LB1.
            ac.Rules = AgeClass.RulesType.Masters;
            Assert.Equal("M30", skaters[11].AgeClass);
            Assert.Equal("M35", ac.ClassString(born1980, true, CompetitionDate.AddYears(5)));
            Assert.Equal("LB1", skaters[10].AgeClass);
        }

        [Fact]
        public void AgeClassesUseCompetitionDateOnLoad()
        {
            // Born 1995-03-01: season age 15 on 2011-02-05, so LB1, whatever today's season.
            SkaterList skaters = new SkaterList(new AgeClass(), CompetitionDate);
            XElement register = Register().ToXML();
            skaters.FromXML(register);
            // Loading the same register twice must still give LB1.
            skaters.FromXML(register);
            Assert.Equal("LB1", skaters[10].AgeClass);

            Competition c = new Competition(skaters);
            c.StartDate = CompetitionDate;
            c.Ladies.Add(skaters[10]);
            Participant guest = c.CreateNewParticipant(false);
            // The guest is added with one birth date and then changed to 1995-03-01, and the fact
            // expects its class to follow that change.
            guest.DateOfBirth = new DateTime(1996, 1, 1);
            c.Ladies.Add(guest);
            Assert.Equal("LB1", c.Ladies[10].AgeClass);
            guest.DateOfBirth = new DateTime(1995, 3, 1);
            Assert.Equal("LB1", guest.AgeClass);

            Competition d = new Competition(skaters, c.ToXML());
            // After the rebuild, both ladies are expected to be LB1, in the order they were
            // entered.
            Assert.Equal(new[] { "LB1", "LB1" }, d.Ladies.Select(p => p.AgeClass));
        }

        [Fact]
        public void BestTimesResolveTrackIds()
        {
            TrackList tracks = new TrackList();
            tracks.Add(5, "Calgary");
            // Distance numbers 1 and 2 fill m500 and m1000, as the asserts show. The first result
            // gives a track id and an ISO date, and the second gives a printed date and a location
            // as plain text. The result with distance 9 must not stop loading.
            XElement xml = XElement.Parse(
                "<besttimes skaterid='10'>" +
                "<result><distance>1</distance><time>40.12</time><date>2010-11-20</date><track>5</track><name>World Cup</name></result>" +
                "<result><distance>2</distance><time>1:20.00</time><printdate>1 Jan 2011</printdate><location>Inzell</location></result>" +
                "<result><distance>9</distance><time>1:00.00</time></result>" +
                "</besttimes>");

            BestTimes times = new BestTimes();
            times.FromXML(xml, tracks);

            Assert.Equal(10u, BestTimes.SkaterIdFromXML(xml));
            Assert.Equal("40.12", times.m500.Time);
            // Track id 5 is turned into its name through the TrackList, and the date 2010-11-20 is
            // shown as "20 November 2010".
            Assert.Equal("Calgary", times.m500.Location);
            Assert.Equal("20 November 2010", times.m500.Date);
            Assert.Equal("World Cup", times.m500.Name);
            Assert.Equal("Inzell", times[Speedskating.Data.Speedskating.Distance.m1000].Location);
            Assert.Equal("1 Jan 2011", times.m1000.Date);
            // No result was given for 1500 m, so its time is empty rather than null.
            Assert.Equal("", times.m1500.Time);
        }
    }
}
