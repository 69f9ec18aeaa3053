using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace Speedskating.Data
{
    /// <summary>
    /// Represent a list fo countries with ID's, abbreviations, and names
    /// </summary>
    public class CountryList : IEnumerable<CountryListEntry>, INotifyCollectionChanged
    {
        /// <summary>
        /// The date of the last update
        /// </summary>
        public DateTime LastUpdated { get; private set; }

        /// <summary>
        /// LastID used
        /// </summary>
        public ushort LastID { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        public CountryList()
        {
            LastUpdated = DateTime.MinValue;
            LastID = 0;
            countries = new List<CountryListEntry>();
            countriesById = new Dictionary<ushort, CountryListEntry>();
        }

        /// <summary>
        /// clear the country data
        /// </summary>
        public void Clear()
        {
            // No Reset event when the list is already empty.
            if (countriesById.Count > 0)
            {
                countriesById.Clear();
                countries.Clear();
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Add the given data to the list
        /// </summary>
        /// <param name="id">Country ID</param>
        /// <param name="abbrev">Le sigle</param>
        /// <param name="name">The country</param>
        /// <param name="notify">Should I signal the collection event handler?</param>
        public void Add(ushort id, string abbrev, string name, bool notify=true)
        {
            Add(new CountryListEntry(id, abbrev, name), notify);
        }

        /// <summary>
        /// Add the given country to the collection
        /// </summary>
        /// <param name="country">The country to add</param>
        /// <param name="notify">Should I signal the collection event handler?</param>
        public void Add(CountryListEntry country, bool notify=true)
        {
            // Dictionary.Add throws on a duplicate Id before the list is touched, so both
            // collections stay in step.
            countriesById.Add(country.Id, country);
            countries.Add(country);
            if (notify)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, country));
        }

        /// <summary>
        /// Update the name or sigle of the given country
        /// </summary>
        /// <param name="id">Country ID</param>
        /// <param name="abbrev">The sigel</param>
        /// <param name="name">The country name</param>
        /// <param name="notify">Should I signal the collection event handler?</param>
        public void Update(ushort id, string abbrev, string name, bool notify = true)
        {
            // An unknown id throws KeyNotFoundException; Remove swallows it instead.
            CountryListEntry country = countriesById[id];
            country.Abbrev = abbrev;
            country.Name = name;

            // Raised as Replace with the same object as both old and new items, since it is edited
            // in place.
            if (notify)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, country, country));
        }

        /// <summary>
        /// Update a country's data
        /// </summary>
        /// <param name="newData">New data</param>
        /// <param name="notify">Should I signal the collection event handler?</param>
        public void Update(CountryListEntry newData, bool notify=true)
        {
            Update(newData.Id, newData.Abbrev, newData.Name, notify);
        }

        /// <summary>
        /// remove the given country from the collection
        /// </summary>
        /// <param name="id">Id of the country to delete</param>
        public void Remove(ushort id)
        {
            try
            {
                CountryListEntry country = countriesById[id];
                countriesById.Remove(id);
                countries.Remove(country);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, country));
            }
            catch (KeyNotFoundException)
            {
            }
        }

        /// <summary>
        /// Indexer to retrieve a country by Id
        /// </summary>
        /// <param name="id">Id</param>
        /// <returns>The country if found, otherwise null</returns>
        public CountryListEntry this[ushort id]
        {
            get
            {
                if (countriesById.ContainsKey(id))
                    return countriesById[id];
                else
                    return null;
            }
        }

        /// <summary>
        /// Rebuild this country list from an XML description of it
        /// </summary>
        /// <param name="root">XML description</param>
        public void FromXML(XElement root)
        {
            if (root.Name.LocalName.Equals("countries"))
            {
                XAttribute lastid;
                // Always false, so every per-item event is suppressed and one Reset is raised
                // after the loop.
                bool notify = false;

                if ((lastid = root.Attribute("lastid")) != null)
                {
                    ushort lid = ushort.Parse(lastid.Value);
                    // LastID only moves upward; a smaller value in the XML is ignored.
                    if (lid > LastID)
                        LastID = lid;
                }

                IEnumerable<XElement> cs =
                    from XElement c in root.Elements("country")
                    select c;

                foreach (XElement c in cs)
                {
                    CountryListEntry country = new CountryListEntry(c);

                    // An existing Id is merged in place, so entries not in the XML are kept, not
                    // removed.
                    if (this[country.Id] != null)
                        Update(country, notify);
                    else
                        Add(country, notify);
                }

                if (!notify)
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Serialize the country list to an XElement
        /// </summary>
        /// <returns>The constructed element</returns>
        public XElement ToXML()
        {
            // Entries are written in insertion order, from the list rather than the dictionary.
            XElement children = new XElement("countries", new XAttribute("lastid", LastID));
            foreach (CountryListEntry c in countries)
            {
                children.Add(c.ToXML());
            }
            return children;
        }

        /// <summary>
        /// The list keeps insertion order for enumeration and the dictionary gives lookup by Id.
        /// Every add or remove has to change both.
        /// </summary>
        private List<CountryListEntry> countries;    /// <summary>
        /// Our Dictionary of countries so country ID's can be used in various places
        /// </summary>
        private Dictionary<ushort, CountryListEntry> countriesById;

        #region IEnumerable<CountryListEntry> Members

        /// <summary>
        /// Get an enumerator for the country collection
        /// </summary>
        /// <returns>The enumerator</returns>
        public IEnumerator<CountryListEntry> GetEnumerator()
        {
            return countries.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Get a non-genric enumerators for the country collection
        /// </summary>
        /// <returns>The enumerator</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return countries.GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        /// <summary>
        /// Standard collection changed event
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// called to trigger the collection changed event
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        #endregion
    }
}
