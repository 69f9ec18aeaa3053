/*
 * Keeps the registry of known skaters as a list in insertion order plus a dictionary by id,
 * changed together. Each entry's age class is computed from the AgeClass rules and the competition
 * date. Classes are recomputed when the rules or the season change. FromXML merges a saved list
 * into the current one: it updates known ids, adds the rest and raises one Reset. LastUpdated and
 * LastID only ever move upward. Participant and Participants look skaters up here through the
 * indexer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Speedskating.Data
{
    public class SkaterList : IEnumerable<SkaterListEntry>, INotifyCollectionChanged
    {
        private List<SkaterListEntry> skaters;
        private Dictionary<uint, SkaterListEntry> skatersById;
        private AgeClass ageClass;
        private DateTime competitionDate;

        /// <summary>
        /// Both start at their minimum, and only FromXML raises them, never lowering either.
        /// </summary>
        public DateTime LastUpdated { get; private set; }
        public uint LastID { get; private set; }

        public SkaterList(AgeClass ageClass, DateTime? competitionDate = null)
        {
            // These run before the collections exist; AgeClassRefresh's null check makes them just
            // store their values.
            this.AgeClass = ageClass;
            if (competitionDate == null)
                this.CompetitionDate = DateTime.Now;
            else
                this.CompetitionDate = (DateTime)competitionDate;

            this.LastUpdated = DateTime.MinValue;
            this.LastID = 0;
            skaters = new List<SkaterListEntry>();
            skatersById = new Dictionary<uint, SkaterListEntry>();
        }

        public void Clear()
        {
            if (this.skatersById.Count > 0)
            {
                this.skatersById.Clear();
                this.skaters.Clear();
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void Add(uint id, string familyName, string givenName, string suffix, string country, byte male, DateTime? dateOfBirth, bool notify = true)
        {
            // Class computed for the competition date, as in AgeClassRefresh and FromXML.
            SkaterListEntry skater = new SkaterListEntry(id, familyName, givenName, suffix, country, male, dateOfBirth,
                this.AgeClass.ClassString(dateOfBirth, male != 0, this.CompetitionDate));
            this.Add(skater, notify);
        }

        public void Add(SkaterListEntry skater, bool notify = true)
        {
            // A duplicate id throws ArgumentException before the list changes, keeping both views
            // in step. With notify false no event is raised; FromXML raises one Reset after its
            // batch.
            this.skatersById.Add(skater.Id, skater);
            this.skaters.Add(skater);
            if (notify) this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, skater));
        }

        public void Update(uint id, string familyName, string givenName, string suffix, string country, byte male, DateTime? dateOfBirth, bool notify = true)
        {
            // An unknown id throws KeyNotFoundException, and the class is recomputed from the new
            // data.
            SkaterListEntry skater = skatersById[id];
            skater.FamilyName = familyName;
            skater.GivenName = givenName;
            skater.Suffix = suffix;
            skater.Country = country;
            skater.Male = male;
            skater.DateOfBirth = dateOfBirth;
            skater.AgeClass = this.AgeClass.ClassString(dateOfBirth, male != 0, this.CompetitionDate);
            // The same object is passed as old and new item because the entry is changed in place.
            if (notify) this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, skater, skater));
        }

        /// <summary>
        /// Copies newData's fields into the stored entry; newData itself is not stored, and its
        /// AgeClass is ignored.
        /// </summary>
        public void Update(SkaterListEntry newData, bool notify = true)
        {
            this.Update(newData.Id, newData.FamilyName, newData.GivenName, newData.Suffix, newData.Country,
                newData.Male, newData.DateOfBirth, notify);
        }

        public void Remove(uint id)
        {
            try
            {
                SkaterListEntry skater = skatersById[id];
                this.skatersById.Remove(id);
                this.skaters.Remove(skater);
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, skater));
            }
            catch (KeyNotFoundException) { }
        }

        public AgeClass AgeClass
        {
            get { return this.ageClass; }
            set
            {
                // The value must be non-null; the old rule object is unsubscribed so it stops
                // triggering refreshes.
                if (this.ageClass != null) this.ageClass.PropertyChanged -= this.ageClass_PropertyChanged;
                this.ageClass = value;
                this.ageClass.PropertyChanged += this.ageClass_PropertyChanged;
                this.AgeClassRefresh();
            }
        }

        private void AgeClassRefresh()
        {
            // skaters is still null while the constructor sets AgeClass and CompetitionDate.
            if (this.skaters != null)
            {
                foreach (SkaterListEntry skater in this.skaters)
                {
                    skater.AgeClass = this.ageClass.ClassString(skater.DateOfBirth, skater.Male != 0, this.competitionDate);
                }
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void ageClass_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Rules")) this.AgeClassRefresh();
        }

        public DateTime CompetitionDate
        {
            get { return this.competitionDate; }
            set
            {
                // Recomputes classes only when SeasonStart puts the new date in another season.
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

        public SkaterListEntry this[uint id]
        {
            get 
            {
                // Null for an unknown id, which Participant.FromXML turns into a
                // KeyNotFoundException.
                if (this.skatersById.ContainsKey(id)) return this.skatersById[id];
                return null;
            }
        }

        public void FromXML(XElement root)
        {
            if (root.Name.LocalName.Equals("skaters"))
            {
                XAttribute attr;
                bool notify;

                if ((attr = root.Attribute("lastupdated")) != null)
                {
                    DateTime lastUpdated;
                    // An unparsable timestamp becomes MinValue, which never passes the comparison
                    // below, so the stored value is kept.
                    try { lastUpdated = DateTime.Parse(attr.Value); }
                    catch { lastUpdated = DateTime.MinValue; }
                    if (DateTime.Compare(lastUpdated, this.LastUpdated) > 0) this.LastUpdated = lastUpdated;
                }
                if ((attr = root.Attribute("lastid")) != null)
                {
                    // A value that does not parse as uint throws, and a smaller one is ignored.
                    uint lastid = uint.Parse(attr.Value);
                    if (lastid > this.LastID) this.LastID = lastid;
                }
                IEnumerable<XElement> skaters = root.Elements("skater");
                notify = false;
                foreach (XElement skater in skaters)
                {
                    SkaterListEntry entry = new SkaterListEntry(skater);
                    // Known ids are updated in place and unknown ones added; entries absent from
                    // the XML stay.
                    if (this[entry.Id] != null)
                    {
                        entry.AgeClass = this.AgeClass.ClassString(entry.DateOfBirth, entry.Male == 1, this.CompetitionDate);
                        this.Update(entry, notify);
                    }
                    else
                    {
                        entry.AgeClass = this.AgeClass.ClassString(entry.DateOfBirth, entry.Male == 1, this.CompetitionDate);
                        this.Add(entry, notify);
                    }
                }
                // notify is false throughout, so a Reset follows every load, even one without
                // skater elements.
                if (!notify)
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public XElement ToXML()
        {
            // FromXML reads these attributes back and keeps the larger of the stored and loaded
            // values.
            XElement root = new XElement("skaters",
                new XAttribute("lastupdated", Speedskating.DBDateAndTime(this.LastUpdated)),
                new XAttribute("lastid", this.LastID));
            foreach (SkaterListEntry skater in skaters)
            {                
                root.Add(skater.ToXML());
            }
            return root;
        }

        public IEnumerator<SkaterListEntry> GetEnumerator()
        {
            return this.skaters.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.skaters.GetEnumerator();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null) handler(this, e);
        }
    }
}
