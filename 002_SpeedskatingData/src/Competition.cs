using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Distance = Speedskating.Data.Speedskating.Distance;

namespace Speedskating.Data
{
    /// <summary>
    /// Represents a speed skating competition.
    /// </summary>
    public class Competition : INotifyPropertyChanged
    {
        /// <summary>
        /// Standard prpoerty changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// sends an event when one of our properties has changed
        /// </summary>
        /// <param name="propertyName">The name of the propery that changed</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// The name of the competition
        /// </summary>
        private string name = "";

        /// <summary>
        /// Location of the competition
        /// </summary>
        private string location = "";

        /// <summary>
        /// First day of the competition
        /// </summary>
        private DateTime startDate;

        /// <summary>
        /// Last day of the competition
        /// </summary>
        private DateTime endDate;

        /// <summary>
        /// Seeding period start date
        /// </summary>
        private DateTime seedStart;

        /// <summary>
        /// Seeding period end date
        /// </summary>
        private DateTime seedEnd;

        /// <summary>
        /// Is this an ISU event
        /// </summary>
        private bool isu;

        /// <summary>
        /// The list of participants in the ladies event
        /// </summary>
        public Participants Ladies { get; private set; }

        /// <summary>
        /// The list of participants in the mens event
        /// </summary>
        public Participants Men { get; private set; }

        /// <summary>
        /// List of ladies events being skated
        /// </summary>
        public CompetitionDistances LadiesDistances { get; private set; }

        /// <summary>
        /// List of mens events being skated
        /// </summary>
        public CompetitionDistances MensDistances { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="skaters"></param>
        public Competition(SkaterList skaters)
        {
            Skaters = skaters;

            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            // Default seeding period is the full season that starts July 1, ending June 30 of the
            // next year.
            SeedStart = new DateTime(Speedskating.SeasonStart(StartDate), 7, 1);
            SeedEnd = new DateTime(Speedskating.SeasonStart(StartDate) + 1, 6, 30);
            ISU = false;

            // Participants get the current StartDate here; later StartDate changes are pushed to
            // them in its setter.
            Ladies = new Participants(Skaters.AgeClass, StartDate, 1);
            Men = new Participants(Skaters.AgeClass, StartDate, 1);

            LadiesDistances = new CompetitionDistances(true, true, true, true, true, false);
            MensDistances = new CompetitionDistances(true, true, true, true, true, true);

            // Temp IDs start at 1 with the high bit set, so they cannot collide with stored IDs
            // below 0x80000000.
            NewSkaterId = NEW_SKATER_FLAG | 001;
        }

        /// <summary>
        /// Constructor from XML object
        /// </summary>
        /// <param name="skaters"></param>
        /// <param name="root"></param>
        public Competition(SkaterList skaters, XElement root)
        {
            Skaters = skaters;

            // Here startDate is still default(DateTime), because FromXML sets the real dates after
            // the participant lists exist. The StartDate setter then updates them.
            Ladies = new Participants(Skaters.AgeClass, StartDate, 1);
            Men = new Participants(Skaters.AgeClass, StartDate, 1);

            LadiesDistances = new CompetitionDistances(true, true, true, true, true, false);
            MensDistances = new CompetitionDistances(true, true, true, true, true, true);

            NewSkaterId = NEW_SKATER_FLAG | 001;

            FromXML(root);
        }

        /// <summary>
        /// Clear the competition
        /// </summary>
        public void Reset()
        {
            Ladies.Clear();
            Men.Clear();

            Name = "";
            Location = "";
            StartDate = DateTime.Now;
            EndDate = DateTime.Now;
            SeedStart = new DateTime(Speedskating.SeasonStart(StartDate), 7, 1);
            SeedEnd = new DateTime(Speedskating.SeasonStart(StartDate) + 1, 6, 30);
            ISU = false;

            NewSkaterId = NEW_SKATER_FLAG | 001;

            // Same distance defaults as the constructors: ladies skip 10000 m.
            foreach (Distance dist in Enum.GetValues(typeof(Distance)))
                if (dist != Distance.m10000)
                {
                    LadiesDistances[dist] = true;
                    MensDistances[dist] = true;
                }
                else
                {
                    LadiesDistances[dist] = false;
                    MensDistances[dist] = true;
                }
        }

        /// <summary>
        /// Event name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                if (!name.Equals(value))
                {
                    name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Location of the event
        /// </summary>
        public string Location
        {
            get
            {
                return location;
            }

            set
            {
                if (!location.Equals(value))
                {
                    location = value;
                    OnPropertyChanged("Location");
                }
            }
        }
        /// <summary>
        /// First day of the event
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return startDate;
            }

            set
            {
                // Only the date part counts, so a time-only change is ignored and keeps the old
                // time of day. Skaters must be set before the first assignment, since this
                // dereferences it.
                if (startDate.Date.CompareTo(value.Date) != 0)
                {
                    startDate = value;
                    Skaters.CompetitionDate = startDate;
                    if (Ladies != null) Ladies.CompetitionDate = startDate;
                    if (Men != null) Men.CompetitionDate = startDate;
                    OnPropertyChanged("StartDate");

                    // Keeps EndDate on or after StartDate by pulling it forward; EndDate's own
                    // setter would reject an earlier date.
                    if (EndDate.Date.CompareTo(startDate.Date) < 0)
                        EndDate = startDate;
                }
            }
        }

        /// <summary>
        /// Last day of the event
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return endDate;
            }

            set
            {
                // A date before StartDate is silently ignored, not clamped. When loading, set
                // StartDate before EndDate, or a valid end can be dropped.
                if (endDate.Date.CompareTo(value.Date) != 0 &&
                    StartDate.Date.CompareTo(value.Date) <= 0)
                {
                    endDate = value;
                    OnPropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// Start date of the seedings period
        /// </summary>
        public DateTime SeedStart
        {
            get
            {
                return seedStart;
            }

            set
            {
                if (seedStart.Date.CompareTo(value.Date) != 0)
                {
                    seedStart = value;
                    OnPropertyChanged("SeedStart");

                    if (SeedEnd.Date.CompareTo(seedStart.Date) < 0)
                        SeedEnd = seedStart;
                }
            }
        }

        /// <summary>
        /// End data of the seedings period
        /// </summary>
        public DateTime SeedEnd
        {
            get
            {
                return seedEnd;
            }

            set
            {
                // An end before SeedStart is ignored silently, so SeedStart has to be assigned
                // first.
                if (seedEnd.Date.CompareTo(value.Date) != 0 &&
                     SeedStart.Date.CompareTo(value.Date) <= 0)
                {
                    seedEnd = value;
                    OnPropertyChanged("SeedEnd");
                }
            }
        }

        /// <summary>
        /// If true, the event is an ISU event for seeding purposes
        /// </summary>
        public bool ISU
        {
            get
            {
                return isu;
            }

            set
            {
                if (isu != value)
                {
                    isu = value;
                    OnPropertyChanged("ISU");
                }
            }
        }

        /// <summary>
        /// Convert competition into an XML object
        /// </summary>
        /// <returns>The new XML object</returns>
        public XElement ToXML()
        {
            XElement root = new XElement("competition",
                    new XElement("name", Name),
                    new XElement("location", Location),
                    new XElement("start", Speedskating.DBDate(StartDate)),
                    new XElement("end", Speedskating.DBDate(EndDate)),
                    new XElement("seedstart", Speedskating.DBDate(SeedStart)),
                    new XElement("seedend", Speedskating.DBDate(SeedEnd)),
                    new XElement("isu", ISU)
                    );

            XElement ladies = new XElement("ladies");
            ladies.Add(LadiesDistances.ToXML());
            ladies.Add(Ladies.ToXML(Skaters));
            root.Add(ladies);

            XElement men = new XElement("men");
            men.Add(MensDistances.ToXML());
            men.Add(Men.ToXML(Skaters));
            root.Add(men);

            return root;
        }

        /// <summary>
        /// Convert and XML object back into a competition
        /// </summary>
        /// <param name="root">The XML object</param>
        public void FromXML(XElement root)
        {
            if (root.Name.LocalName.Equals("competition"))
            {
                XElement elem;
                Name = root.Element("name").Value;
                Location = root.Element("location").Value;
                // Order matters: each start is set before its end, so the end setter's range check
                // uses the new start.
                StartDate = DateTime.Parse(root.Element("start").Value);
                EndDate = DateTime.Parse(root.Element("end").Value);
                SeedStart = DateTime.Parse(root.Element("seedstart").Value);
                SeedEnd = DateTime.Parse(root.Element("seedend").Value);
                // "isu" is optional, for files without it; when it is missing, the current value
                // stays.
                if ((elem = root.Element("isu")) != null)
                    ISU = (bool)elem;

                // Participants are cleared even when the ladies/men section is missing. Distances
                // keep their current values if no distances element is present.
                Ladies.Clear();
                if ((elem = root.Element("ladies")) != null)
                {
                    if (elem.Element("distances") != null)
                        LadiesDistances.FromXML(elem.Element("distances"));
                    Ladies.FromXML(elem.Element("participants"), Skaters, this);
                }

                Men.Clear();
                if ((elem = root.Element("men")) != null)
                {
                    if (elem.Element("distances") != null)
                        MensDistances.FromXML(elem.Element("distances"));
                    Men.FromXML(elem.Element("participants"), Skaters, this);
                };
            }
        }

        /// <summary>
        /// Skater list for this competition
        /// </summary>
        private SkaterList Skaters { get; set; }

        /// <summary>
        /// NEW_SKATER_FLAG is used to mark temporary skater IDs used in local lists.
        /// </summary>
        public static uint NEW_SKATER_FLAG = 0x80000000;

        /// <summary>
        /// Stores our last used temp skater ID
        /// </summary>
        private uint NewSkaterId { get; set; }

        /// <summary>
        /// Allocates a local-only temporary skater ID
        /// </summary>
        /// <returns>Temporary skater ID</returns>
        public uint AllocNewSkaterId()
        {
            // Returns the current value, then advances it. Past 0xFFFFFFFF it wraps to 0 and loses
            // the flag.
            return NewSkaterId++;
        }

        /// <summary>
        /// Create a new temporary participant
        /// </summary>
        /// <param name="male">if true, the new participant is male</param>
        /// <returns>a new Participant</returns>
        public Participant CreateNewParticipant(bool male)
        {
            return new Participant(AllocNewSkaterId(), 0, "", "", "", "", null, (byte)(male ? 1 : 0), "");
        }
    }
}
