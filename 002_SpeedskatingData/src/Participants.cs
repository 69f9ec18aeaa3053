/*
 * Keeps a competition's participants in three views that every mutating method updates together. A
 * list in insertion order drives enumeration, renumbering and XML output. A dictionary by skater
 * id rejects duplicates. A sorted dictionary by race number lets each number belong to one
 * participant. Race numbers are handed out from RaceNumberStart upward, filling gaps. Age class
 * strings come from the AgeClass rules and the competition date and are recomputed when the rules,
 * the season or a participant's date of birth change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Speedskating.Data
{
    public class Participants : IEnumerable<Participant>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private List<Participant> participants;
        private Dictionary<uint, Participant> participantsById;
        private SortedDictionary<ushort, Participant> participantsByNumber;
        private AgeClass ageClass;
        private DateTime competitionDate;
        private ushort raceNumberStart;

        /// <summary>
        /// The collections must exist before the setters run, because AgeClass refreshes the list
        /// and RaceNumberStart renumbers it. A raceNumberStart of 0 leaves the start at 0, since
        /// the setter sees no change.
        /// </summary>
        public Participants(AgeClass ageClass, DateTime competitionDate, ushort raceNumberStart = 1)
        {
            this.participants = new List<Participant>();
            this.participantsById = new Dictionary<uint, Participant>();
            this.participantsByNumber = new SortedDictionary<ushort, Participant>();
            this.AgeClass = ageClass;
            this.CompetitionDate = competitionDate;
            this.RaceNumberStart = raceNumberStart;
        }

        public AgeClass AgeClass
        {
            get { return this.ageClass; }
            set
            {
                // Moves the Rules subscription from the old rule object to the new one. The value
                // must be non-null.
                if (this.ageClass != null) this.ageClass.PropertyChanged -= this.ageClass_PropertyChanged;
                this.ageClass = value;
                this.ageClass.PropertyChanged += this.ageClass_PropertyChanged;
                this.AgeClassRefresh();
            }
        }

        /// <summary>
        /// Overwrites every participant's class, including one loaded or set by hand, then raises a
        /// single Reset instead of per-item events.
        /// </summary>
        private void AgeClassRefresh()
        {
            foreach (Participant participant in this.participants)
            {
                // Uses the competition date, as do the single-entrant recalculations in Add,
                // participant_PropertyChanged and FromXML.
                participant.AgeClass = this.ageClass.ClassString(participant.DateOfBirth, participant.Male != 0, this.competitionDate);
            }
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void ageClass_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change reported as "Rules" triggers a recomputation.
            if (e.PropertyName.Equals("Rules")) this.AgeClassRefresh();
        }

        /// <summary>
        /// Used for age class calculations.
        /// </summary>
        public DateTime CompetitionDate
        {
            get { return this.competitionDate; }
            set
            {
                // Classes are recomputed only when SeasonStart puts the new date in a different
                // season; within the same season the date is just stored.
                if (Speedskating.SeasonStart(this.competitionDate) != Speedskating.SeasonStart(value))
                {
                    this.competitionDate = value;
                    this.AgeClassRefresh();
                }
                else
                {
                    this.competitionDate = value;
                }
            }
        }

        public ushort RaceNumberStart
        {
            get { return this.raceNumberStart; }
            set
            {
                // Renumbers every participant from the new start, discarding the old numbers,
                // before PropertyChanged is raised.
                if (this.raceNumberStart != value)
                {
                    if (value < 0)
                        this.raceNumberStart = 1;
                    else
                        this.raceNumberStart = value;
                    this.Renumber();
                    this.OnPropertyChanged("RaceNumberStart");
                }
            }
        }

        private ushort NextRaceNumber
        {
            get
            {
                if (this.participantsByNumber.Count == 0) return this.RaceNumberStart;

                // Fast path: when highest minus start plus one equals the count, the numbers are
                // gapless. Example: start 1 holding 1, 2, 3 gives 3 - 1 + 1 = 3, which equals the
                // count, so 4 is returned.
                if (this.participantsByNumber.Last().Value.RaceNumber - this.RaceNumberStart + 1 == this.participantsByNumber.Count)
                    return (ushort)(this.participantsByNumber.Last().Value.RaceNumber + 1);

                // Otherwise the first free number from the start is found by scanning. Example:
                // start 1 holding 1 and 3 gives 3, which is not the count of 2, so the scan
                // returns 2.
                ushort p = this.RaceNumberStart;
                while (this.participantsByNumber.ContainsKey(p)) p++;
                return p;
            }
        }

        public void AssignRaceNumber(Participant p, ushort requested = 0)
        {
            // A requested number that p already holds is kept. If anyone else holds it,
            // RaceNumberDuplicateException is thrown, and Add catches it to fall back to an
            // automatic number.
            if (requested != 0 && this.participantsByNumber.ContainsKey(requested))
            {
                Participant other = this.participantsByNumber[requested];
                if (other == p) return;
                throw new RaceNumberDuplicateException(requested, other);
            }

            // Drops p's old key first, so p never occupies two numbers.
            if (this.participantsByNumber.ContainsValue(p)) this.participantsByNumber.Remove(p.RaceNumber);

            // A number below the start is replaced too: with start 100, a request for 5 gets the
            // next free number from 100.
            if (requested == 0 || requested < this.RaceNumberStart) requested = this.NextRaceNumber;
            p.RaceNumber = requested;
            this.participantsByNumber[p.RaceNumber] = p;
        }

        private void Renumber()
        {
            // With the map emptied, each call takes the next number, so participants are numbered
            // in list order: start 10 and three participants give 10, 11, 12.
            this.participantsByNumber.Clear();
            foreach (Participant p in this.participants)
            {
                this.AssignRaceNumber(p);
            }
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Clear()
        {
            if (this.participants.Count > 0)
            {
                this.participants.Clear();
                this.participantsById.Clear();
                this.participantsByNumber.Clear();
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void Add(Participant p)
        {
            // A duplicate skater id throws before the list changes, so the views stay in step.
            this.participantsById.Add(p.SkaterId, p);
            this.participants.Add(p);
            try
            {
                // Keeps the participant's own number when it is free; a clash falls back to the
                // next free number.
                this.AssignRaceNumber(p, p.RaceNumber);
            }
            catch (RaceNumberDuplicateException)
            {
                this.AssignRaceNumber(p);
            }
            // A class set beforehand, as FromXML does, is kept.
            if (p.AgeClass.Equals("")) p.AgeClass = this.AgeClass.ClassString(p.DateOfBirth, p.Male != 0, this.competitionDate);
            // Lets date of birth changes recompute the class; Remove unsubscribes.
            p.PropertyChanged += this.participant_PropertyChanged;
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, p));
        }

        public void Add(SkaterListEntry skater)
        {
            // An id already present is skipped silently. The new participant has race number 0, so
            // it receives the next free number.
            if (!this.participantsById.ContainsKey(skater.Id))
            {
                Participant p = new Participant(skater);
                this.Add(p);
            }
        }

        public void Remove(uint id)
        {
            try
            {
                // An unknown id throws here, and the catch turns Remove into a no-op.
                Participant p = this.participantsById[id];
                this.participantsByNumber.Remove(p.RaceNumber);
                this.participantsById.Remove(id);
                this.participants.Remove(p);
                p.PropertyChanged -= this.participant_PropertyChanged;
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, p));
            }
            catch (KeyNotFoundException) { }
        }

        public Participant this[uint id]
        {
            get
            {
                // Returns null rather than throwing for an unknown id.
                if (this.participantsById.ContainsKey(id)) return this.participantsById[id];
                return null;
            }
        }

        private void participant_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DateOfBirth"))
            {
                Participant p = (Participant)sender;
                p.AgeClass = this.AgeClass.ClassString(p.DateOfBirth, p.Male != 0, this.competitionDate);
            }
        }

        public void FromXML(XElement root, SkaterList skaters, Competition competition)
        {
            if (root.Name.LocalName.Equals("participants"))
            {
                XElement elem;
                // The start is applied before any participant is read, so existing participants
                // are renumbered first. Loaded participants are appended to those already present.
                if ((elem = root.Element("start")) != null) this.RaceNumberStart = ushort.Parse(elem.Value);
                foreach (XElement e in root.Elements("participant"))
                {
                    try
                    {
                        // A participant whose skater id is missing from the list is skipped; other
                        // exceptions propagate.
                        Participant participant = new Participant(e, skaters, competition);
                        participant.AgeClass = this.AgeClass.ClassString(participant.DateOfBirth, participant.Male == 1, this.competitionDate);
                        this.Add(participant);
                    }
                    catch (KeyNotFoundException) { continue; }
                }
            }
        }

        public XElement ToXML(SkaterList skaters)
        {
            // The start is written first, then participants in list order.
            XElement root = new XElement("participants",
                new XElement("start", this.RaceNumberStart));
            foreach (Participant p in this.participants)
            {                
                root.Add(p.ToXML(skaters));
            }
            return root;
        }

        public IEnumerator<Participant> GetEnumerator()
        {
            return this.participants.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.participants.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null) handler(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Carries the requested number and the participant already holding it, so a caller can report
    /// the clash.
    /// </summary>
    public class RaceNumberDuplicateException : Exception
    {
        public ushort RaceNumber { get; private set; }
        public Participant Participant { get; private set; }

        public RaceNumberDuplicateException(ushort raceNumber, Participant participant)
            : base("Race #" + raceNumber.ToString() + " already assigned to " + participant.Name)
        {
            this.RaceNumber = raceNumber;
            this.Participant = participant;
        }
    }
}
