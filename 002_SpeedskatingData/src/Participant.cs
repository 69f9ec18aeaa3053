/*
 * Holds one skater's entry in a competition: skater id, race number, name parts, country, date of
 * birth, a gender byte, an age class string and a BestTimes object in SeedTimes. Each setter
 * raises PropertyChanged only when the value actually changes. ToXML and FromXML work as a pair. A
 * listed skater is stored as its id plus only the fields that differ from its SkaterList entry. A
 * skater carrying Competition.NEW_SKATER_FLAG is written in full with id 0 and gets a freshly
 * allocated id when read back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace Speedskating.Data
{
    public class Participant : INotifyPropertyChanged
    {
        /// <summary>
        /// May carry the Competition.NEW_SKATER_FLAG bit, which ToXML tests to choose between full
        /// output and output of differences only.
        /// </summary>
        public uint SkaterId { get; private set; }
        public BestTimes SeedTimes { get; private set; }
        private ushort raceNumber;
        private string familyName = "", givenName = "", suffix = "", country = "";
        private DateTime? dateOfBirth;
        /// <summary>
        /// ToXML writes "m" for any nonzero value, and FromXML's gender element yields only 1 or 0.
        /// </summary>
        private byte male;
        private string ageClass = "";

        /// <summary>
        /// Properties are set one by one so each raises its change event.
        /// </summary>
        public Participant(uint skaterId, ushort raceNumber, string familyName, string givenName, string suffix, string country, DateTime? dateOfBirth, byte male, string ageClass)
        {
            this.SkaterId = skaterId;
            this.RaceNumber = raceNumber;
            this.FamilyName = familyName;
            this.GivenName = givenName;
            this.Suffix = suffix;
            this.Country = country;
            this.DateOfBirth = dateOfBirth;
            this.Male = male;
            this.AgeClass = ageClass;

            // Created last, so every path through this constructor, the copy constructor included,
            // ends with its own BestTimes rather than sharing another participant's.
            this.SeedTimes = new BestTimes();
        }

        /// <summary>
        /// Race number 0 counts as no request in Participants.AssignRaceNumber, so the collection
        /// picks the number.
        /// </summary>
        public Participant(SkaterListEntry skater) : this(skater.Id, 0, skater.FamilyName, skater.GivenName,
            skater.Suffix, skater.Country, skater.DateOfBirth, skater.Male, skater.AgeClass) { }

        public Participant(XElement root, SkaterList skaters, Competition competition)
        {
            // This path skips the main constructor, so SeedTimes is set here; if root is not a
            // participant element, the fields keep their defaults and SkaterId stays 0.
            this.SeedTimes = new BestTimes();
            this.FromXML(root, skaters, competition);
        }
        
        // copy constructor
        public Participant(Participant p) : this(p.SkaterId, p.RaceNumber, p.FamilyName, p.GivenName, p.Suffix, p.Country, p.DateOfBirth, p.Male, p.AgeClass) {}

        public ushort RaceNumber
        {
            get { return this.raceNumber; }
            set
            {
                if (this.raceNumber != value)
                {
                    this.raceNumber = value;
                    this.OnPropertyChanged("RaceNumber");
                }
            }
        }

        public string FamilyName
        {
            get { return this.familyName; }
            set
            {
                // A null value, e.g. from a cleared editor, is compared like any other; the same
                // holds for the other string setters.
                if (!String.Equals(this.familyName, value))
                {
                    this.familyName = value;
                    this.OnPropertyChanged("FamilyName");
                    // Name is built from this field, so listeners bound to Name are told to
                    // refresh too; GivenName and Suffix do the same.
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string GivenName
        {
            get { return this.givenName; }
            set
            {
                if (!String.Equals(this.givenName, value))
                {
                    this.givenName = value;
                    this.OnPropertyChanged("GivenName");
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string Suffix
        {
            get { return this.suffix; }
            set
            {
                if (!String.Equals(this.suffix, value))
                {
                    this.suffix = value;
                    this.OnPropertyChanged("Suffix");
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string Name
        {
            get
            {
                // Example: family name "Doe", given name "Jane" and suffix "jr" give "DOE Jane
                // (jr)". With an empty or null suffix, the bracket is left off.
                string s = this.familyName.ToUpper() + " " + this.givenName;
                if (this.suffix != null && this.suffix.Length > 0) s = s + " (" + this.suffix + ")";
                return s;
            }
        }

        public string PrintName
        {
            get
            {
                // Unlike Name, this keeps the family name's case and omits the suffix: "Doe,
                // Jane".
                return this.familyName + ", " + this.givenName;
            }
        }

        public string Country
        {
            get { return this.country; }
            set
            {
                if (!String.Equals(this.country, value))
                {
                    this.country = value;
                    this.OnPropertyChanged("Country");
                }
            }
        }

        public DateTime? DateOfBirth
        {
            get { return this.dateOfBirth; }
            set
            {
                // Only the calendar date is compared, so a value differing in time of day alone is
                // neither stored nor announced. When either side is null, the value is stored and
                // the event raised, even for null replacing null.
                if (this.dateOfBirth == null || value == null || !this.dateOfBirth.Value.Date.Equals(value.Value.Date))
                {
                    this.dateOfBirth = value;
                    this.OnPropertyChanged("DateOfBirth");
                }
            }
        }

        public byte Male
        {
            get { return this.male; }
            set
            {
                if (this.male != value)
                {
                    this.male = value;
                    this.OnPropertyChanged("Male");
                }
            }
        }

        public string AgeClass
        {
            get { return this.ageClass; }
            set
            {
                if (!String.Equals(this.ageClass, value))
                {
                    this.ageClass = value;
                    this.OnPropertyChanged("AgeClass");
                }
            }
        }

        public string PrintAgeClass
        {
            get
            {
                // Strips every "?" from the class string, e.g. "A?" prints as "A"; the stored
                // AgeClass is unchanged.
                return this.AgeClass.Replace("?", "");
            }
        }

        public XElement ToXML(SkaterList skaters)
        {
            // A flagged skater is written with id 0, which FromXML takes as the signal to allocate
            // a new id.
            XElement root = new XElement("participant",
                new XElement("skater", ((this.SkaterId & Competition.NEW_SKATER_FLAG) != 0 ? 0 : this.SkaterId)),
                new XElement("number", this.RaceNumber));

            if ((this.SkaterId & Competition.NEW_SKATER_FLAG) != 0)
            {
                // A new skater has no list entry to fall back on, so every field is written.
                root.Add(new XElement("familyname", this.FamilyName),
                    new XElement("givenname", this.GivenName),
                    new XElement("suffix", this.Suffix),
                    new XElement("country", this.Country),
                    new XElement("gender", (this.Male != 0 ? "m" : "f")));
                if (this.DateOfBirth != null) root.Add(new XElement("dob", Speedskating.DBDate((DateTime)this.DateOfBirth)));
            }
            else
            {
                // Only fields differing from the list entry are stored, so FromXML can rebuild the
                // rest from the list. Gender and a null date of birth are never written on this
                // path, so the list's values apply on load. An id missing from the list yields
                // just skater and number.
                SkaterListEntry skater = skaters[this.SkaterId];
                if (skater != null)
                {
                    if (!String.Equals(this.FamilyName, skater.FamilyName))
                        root.Add(new XElement("familyname", this.FamilyName));
                    if (!String.Equals(this.GivenName, skater.GivenName))
                        root.Add(new XElement("givenname", this.GivenName));
                    if (!String.Equals(this.Suffix, skater.Suffix))
                        root.Add(new XElement("suffix", this.Suffix));
                    if (!String.Equals(this.Country, skater.Country))
                        root.Add(new XElement("country", this.Country));
                    if (this.DateOfBirth != null && (skater.DateOfBirth == null || this.DateOfBirth.Value.CompareTo(skater.DateOfBirth) != 0))
                        root.Add(new XElement("dob", Speedskating.DBDate((DateTime)this.DateOfBirth)));
                }
            }
            return root;
        }

        public void FromXML(XElement root, SkaterList skaters, Competition competition)
        {
            if (root.Name.LocalName.Equals("participant"))
            {
                // Both elements are required: a missing element or text that is not a number makes
                // this throw.
                this.SkaterId = uint.Parse(root.Element("skater").Value);
                this.RaceNumber = ushort.Parse(root.Element("number").Value);

                if (this.SkaterId > 0)
                {
                    // The KeyNotFoundException for an id absent from the list lets
                    // Participants.FromXML skip this entry and keep loading.
                    SkaterListEntry skater = skaters[this.SkaterId];
                    if (skater == null)
                        throw new KeyNotFoundException("skater " + this.SkaterId.ToString() + " not found on load");
                    this.FamilyName = skater.FamilyName;
                    this.GivenName = skater.GivenName;
                    this.Suffix = skater.Suffix;
                    this.Country = skater.Country;
                    this.Male = skater.Male;
                    this.DateOfBirth = skater.DateOfBirth;
                }
                else
                {
                    this.SkaterId = competition.AllocNewSkaterId();
                }

                // These optional elements override the list values, mirroring ToXML's differences.
                // AgeClass is not read here; Participants computes it.
                XElement elem;
                if ((elem = root.Element("familyname")) != null) this.FamilyName = elem.Value;
                if ((elem = root.Element("givenname")) != null) this.GivenName = elem.Value;
                if ((elem = root.Element("suffix")) != null) this.Suffix = elem.Value;
                if ((elem = root.Element("country")) != null) this.Country = elem.Value;
                // Case-insensitive: "m" or "M" gives 1, and any other text gives 0.
                if ((elem = root.Element("gender")) != null) this.Male = (byte)(elem.Value.ToLower().Equals("m") ? 1 : 0);
                if ((elem = root.Element("dob")) != null) this.DateOfBirth = DateTime.Parse(elem.Value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
