/*
 * Holds one skater's identity and personal data as a bindable list item, and converts it to and
 * from a "skater" XML element. Setters raise PropertyChanged only when a value really changes.
 * Family name, given name and suffix feed the computed Name, so their setters also announce "Name"
 * to keep bound displays current. Both constructors go through the setters, but PropertyChanged
 * has no subscribers yet at that point, so no events reach anyone.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
namespace Speedskating.Data
{
    public class SkaterListEntry : INotifyPropertyChanged
    {
        /// <summary>
        /// Changed only by the constructors or FromXML, since the setter is private.
        /// </summary>
        public UInt32 Id
        {
            get;
            private set;
        }

        /// <summary>
        /// These defaults remain when an entry is built from an element not named "skater", because
        /// FromXML then assigns nothing.
        /// </summary>
        private String familyName = "";
        private String givenName = "";
        private String suffix = "";
        private String country = "";
        private DateTime? dateOfBirth = null;
        /// <summary>
        /// Nonzero means male and zero female, as ToXML's gender mapping shows; FromXML stores only
        /// 1 or 0.
        /// </summary>
        private byte male = 0;
        private String ageClass = "";

        public SkaterListEntry(UInt32 id, String familyName, String givenName, String suffix, String country, byte male, DateTime? dateOfBirth, String ageClass)
        {
            this.Id = id;
            this.FamilyName = familyName;
            this.GivenName = givenName;
            this.Suffix = suffix;
            this.Country = country;
            this.Male = male;
            this.DateOfBirth = dateOfBirth;
            this.AgeClass = ageClass;
        }

        public SkaterListEntry( XElement root )
        {
            this.FromXML(root);
        }

        /// <summary>
        /// Upper-cased family name, then the given name, then the suffix in parentheses if it is
        /// non-empty: family "Doe", given "Jan", suffix "2" gives "DOE Jan (2)", and with an empty
        /// suffix "DOE Jan".
        /// </summary>
        public String Name
        {
            get
            {
                String name = this.familyName.ToUpper() + " " + this.givenName;
                if ( this.suffix != null && this.suffix.Length > 0 )
                    name += " (" + this.suffix + ")";
                return name;
            }
        }

        public String FamilyName
        {
            get { return this.familyName; }
            set
            {
                // The static String.Equals accepts null on either side, so comparing against a
                // null name does not throw.
                if (!String.Equals(this.familyName, value))
                {
                    this.familyName = value;
                    // "Name" is announced here because it is derived from this field and has no
                    // setter of its own to raise the event.
                    OnPropertyChanged("FamilyName");
                    OnPropertyChanged("Name");
                }
            }
        }

        public String GivenName
        {
            get { return this.givenName; }
            set
            {
                if (!String.Equals(this.givenName, value))
                {
                    this.givenName = value;
                    OnPropertyChanged("GivenName");
                    OnPropertyChanged("Name");
                }
            }
        }

        public String Suffix
        {
            get { return this.suffix; }
            set
            {
                if (!String.Equals(this.suffix, value))
                {
                    this.suffix = value;
                    OnPropertyChanged("Suffix");
                    OnPropertyChanged("Name");
                }
            }
        }

        public String Country
        {
            get { return this.country; }
            set
            {
                if (!String.Equals(this.country, value))
                {
                    this.country = value;
                    OnPropertyChanged("Country");
                }
            }
        }

        public DateTime? DateOfBirth
        {
            get { return this.dateOfBirth; }
            set
            {
                // A change is skipped only when both old and new values exist and fall on the same
                // calendar day, so a different time of day is ignored; every other case, null to
                // null included, assigns and notifies.
                if ( !( (this.dateOfBirth.HasValue && value.HasValue) && this.dateOfBirth.Value.Date.Equals(value.Value.Date) ) )
                {
                    this.dateOfBirth = value;
                    OnPropertyChanged("DateOfBirth");
                }
            }
        }

        public byte Male
        {
            get { return this.male; }
            set
            {
                if (this.male!=value)
                {
                    this.male = value;
                    OnPropertyChanged("Male");
                }
            }
        }

        public String AgeClass
        {
            get { return this.ageClass; }
            set
            {
                if (!String.Equals(this.ageClass, value))
                {
                    this.ageClass = value;
                    OnPropertyChanged("AgeClass");
                }
            }
        }

        /// <summary>
        /// Gender is written as "m" for nonzero Male and "f" otherwise. AgeClass is not written,
        /// and "dob" appears only when a date of birth is set, formatted by DBDate as yyyy-MM-dd.
        /// </summary>
        public XElement ToXML()
        {
            XElement skater = new XElement( "skater",
                new XElement( "id", this.Id ),
                new XElement( "familyname", this.FamilyName ),
                new XElement( "givenname", this.GivenName ),
                new XElement( "suffix", this.Suffix ),
                new XElement( "country", this.Country ),
                new XElement( "gender", this.Male!=0?"m":"f" ) );
            if ( this.DateOfBirth.HasValue )
            {
                skater.Add( new XElement( "dob", Speedskating.DBDate( this.DateOfBirth.Value ) ) );
            }

            return skater;
        }

        public void FromXML(XElement root)
        {
            // An element with any other name is ignored and the entry is left unchanged.
            if (root.Name.LocalName.Equals("skater"))
            {
                // Every child except "dob" is required: a missing one makes Element return null so
                // the .Value access throws, and a non-numeric id makes UInt32.Parse throw after
                // nothing has yet been assigned.
                this.Id = UInt32.Parse( root.Element( "id" ).Value );
                this.FamilyName = root.Element( "familyname" ).Value;
                this.GivenName = root.Element( "givenname" ).Value;
                this.Suffix = root.Element( "suffix" ).Value;
                this.Country = root.Element( "country" ).Value;
                // The comparison is case-insensitive, so "M" or "m" gives 1 and any other text
                // gives 0.
                this.Male = (byte) ( root.Element( "gender" ).Value.ToLower().Equals( "m" ) ? 1 : 0 );
                // Without a "dob" element the existing date of birth is kept rather than cleared;
                // AgeClass is never read from XML.
                if ( root.Element( "dob" ) != null )
                    this.DateOfBirth = DateTime.Parse( root.Element( "dob" ).Value );
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only when a handler is attached; the names passed must match the property names
        /// exactly for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
