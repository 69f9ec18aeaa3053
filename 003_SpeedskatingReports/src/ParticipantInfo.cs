/*
 * Turns a data-layer participant into read-only display values for reports: race number, print
 * name, country, age class, an optional birth date and one seed-time record per distance.
 * ParticipantRecordInfo holds the four text parts of a record, and SeedTime hands out the record
 * for a given distance.
 */
using System;

using Data = Speedskating.Data;

namespace Speedskating.Reports
{
    public class ParticipantInfo
    {
        public ushort Number { get; private set; }
        public string Name { get; private set; }
        public string Abbrev { get; private set; }
        public string AgeClass { get; private set; }
        public string DateOfBirth { get; private set; }

        private ParticipantRecordInfo[] SeedTimes { get; set; }

        public ParticipantInfo(Data.Participant p)
        {
            Number = p.RaceNumber;
            Name = p.PrintName;
            Abbrev = p.Country;
            AgeClass = p.PrintAgeClass;
            // A missing birth date yields an empty string.
            DateOfBirth = (p.DateOfBirth != null) ? Data.Speedskating.FormatDate((DateTime)p.DateOfBirth, false) : "";

            // The array is indexed by each distance's integer value, so every Distance value must
            // be below 7. The loop reads p.SeedTimes for every distance, so the participant needs
            // an entry for each one.
            SeedTimes = new ParticipantRecordInfo[7];

            foreach (Data.Speedskating.Distance d in Enum.GetValues(typeof(Data.Speedskating.Distance)))
            {
                SeedTimes[(int)d] = new ParticipantRecordInfo(
                    p.SeedTimes[d].Time,
                    p.SeedTimes[d].Location,
                    p.SeedTimes[d].Date,
                    p.SeedTimes[d].Name);
            }
        }

        public ParticipantRecordInfo SeedTime (Data.Speedskating.Distance d)
        {
            return SeedTimes[(int)d];
        }
    }

    public class ParticipantRecordInfo
    {
        public string Time { get; private set; }
        public string Location { get; private set; }
        public string Date { get; private set; }
        public string Name { get; private set; }


        public ParticipantRecordInfo (string time, string location, string date, string name)
        {
            Time = time;
            Location = location;
            Date = date;
            Name = name;
        }
    }
}
