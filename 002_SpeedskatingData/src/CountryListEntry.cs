using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace Speedskating.Data
{
    /// <summary>
    /// A single entry in the Country list
    /// </summary>
    public class CountryListEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// A unique ID for the country
        /// </summary>
        public ushort Id { get; private set; }

        /// <summary>
        /// The abbreviation for the country in 3 capital letters
        /// </summary>
        private string abbrev = "";

        /// <summary>
        /// The name of a country
        /// </summary>
        private string name = "";

        /// <summary>
        /// The Constructor
        /// </summary>
        public CountryListEntry(ushort id, string abbrev, string name)
        {
            Id = id;
            Abbrev = abbrev;
            Name = name;
        }

        /// <summary>
        /// Create a country from an XML description
        /// </summary>
        /// <param name="root">The XML description element</param>
        public CountryListEntry(XElement root)
        {
            // Field initializers already set abbrev and name to "", so the setters' Equals calls
            // work here. A root with another name leaves Id at 0 and both strings empty.
            FromXML(root);
        }

        /// <summary>
        /// The abbreviation for the country in 3 capital letters
        /// </summary>
        public string Abbrev
        {
            get
            {
                return abbrev;
            }
            set
            {
                // A null value passes this test and is stored; after that, the next set throws on
                // abbrev.Equals.
                if (!abbrev.Equals(value))
                {
                    abbrev = value;
                    OnPropertyChanged("Abbrev");
                    // DisplayName is computed from both fields, so it is reported as changed
                    // together with each of them.
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        /// <summary>
        /// The name of a country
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
                    OnPropertyChanged("DisplayName");
                }
            }
        }

        public string DisplayName
        {
            get
            {
                return Abbrev + " - " + Name;
            }
        }

        /// <summary>
        /// Convert this country into an XML description
        /// </summary>
        /// <returns>The element descriving this country</returns>
        public XElement ToXML()
        {
            return new XElement("country",
                new XElement("id", Id),
                new XElement("abbrev", Abbrev),
                new XElement("name", Name)
                );
        }

        /// <summary>
        /// Configure this country from an XML description element
        /// </summary>
        /// <param name="root">The desription</param>
        public void FromXML(XElement root)
        {
            if (root.Name.LocalName.Equals("country"))
            {
                // A missing id, abbrev or name element throws NullReferenceException; a
                // non-numeric or out-of-range id throws while parsing.
                Id = ushort.Parse(root.Element("id").Value);
                Abbrev = root.Element("abbrev").Value;
                Name = root.Element("name").Value;
            }
        }

        /// <summary>
        /// Event delegate for data changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Signal data change event handler
        /// </summary>
        /// <param name="propertyName">Name of changed data property</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
