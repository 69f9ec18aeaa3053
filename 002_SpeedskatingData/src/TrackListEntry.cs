/*
 * Represents one track with a fixed id and an editable location that raises PropertyChanged on
 * change, and serialises to and from a "track" element with "id" and "location" children.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;

namespace Speedskating.Data
{
    public class TrackListEntry : INotifyPropertyChanged
    {
        public UInt16 Id
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts as an empty string so that the setter's Equals call has an instance to run on.
        /// </summary>
        private String location = "";

        public TrackListEntry(UInt16 id, String location)
        {
            this.Id = id;
            this.Location = location;
        }

        public TrackListEntry(XElement root)
        {
            FromXML(root);
        }

        public String Location
        {
            get { return this.location; }
            set
            {
                // Assigning an unchanged value raises no event.
                if (!this.location.Equals(value))
                {
                    this.location = value;
                    OnPropertyChanged("Location");
                }
            }
        }

        public XElement ToXML()
        {
            return new XElement("track", new XElement("id", this.Id), new XElement("location", this.Location));
        }

        public void FromXML(XElement root)
        {
            // Other element names are ignored, which leaves a new entry with Id 0 and an empty
            // Location; a missing child or a non-numeric id throws.
            if (root.Name.LocalName.Equals("track"))
            {
                this.Id = UInt16.Parse( root.Element( "id" ).Value );
                this.Location = root.Element( "location" ).Value;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
