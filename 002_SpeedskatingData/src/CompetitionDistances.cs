/*
 * Holds one on/off flag per skating distance and raises PropertyChanged when a flag changes. The
 * named properties and the indexer read and write the same dictionary entry, so a change made
 * either way shows up in both. ToXML writes a "distance" element for each enabled distance, and
 * FromXML rebuilds the whole set from such elements. Every write goes through a compare-before-set
 * check, so only real changes raise events.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Distance = Speedskating.Data.Speedskating.Distance;

namespace Speedskating.Data
{
    /// <summary>
    /// Represents a set of competition distances
    /// </summary>
    public class CompetitionDistances : INotifyPropertyChanged
    {
        /// <summary>
        /// Create a new set of distances
        /// </summary>
        /// <param name="m500">500 m</param>
        /// <param name="m1000">1000 m</param>
        /// <param name="m1500">1500 m</param>
        /// <param name="m3000">3000 m</param>
        /// <param name="m5000">5000 m</param>
        /// <param name="m10000">10000 m</param>
        public CompetitionDistances(bool m500 = true, bool m1000 = true, bool m1500 = true, bool m3000 = true,  bool m5000 = true,  bool m10000 = true)
        {
            // The dictionary must hold every distance before the property setters below run,
            // because each setter reads the current value to compare it.
            distances = new Dictionary<Distance, bool>();
            foreach (Distance dist in Enum.GetValues(typeof(Distance)))
                distances.Add(dist, true);

            // Entries start as true, so during construction only the arguments passed as false
            // actually change a value and raise an event.
            this.m500 = m500;
            this.m1000 = m1000;
            this.m1500 = m1500;
            this.m3000 = m3000;
            this.m5000 = m5000;
            this.m10000 = m10000;
        }

        /// <summary>
        /// Event delegate for property changes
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
        /// List of distances
        /// </summary>
        private Dictionary<Distance, bool> distances;

        /// <summary>
        /// Set or get given distance.  Orders of magnitude easier to code with :)
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public bool this[Distance d]
        {
            get
            {

                // Any defined Distance is present because of the constructor, so this lookup does
                // not fail for valid enum values.
                return distances[d];
            }

            set
            {
                if (distances[d] != value)
                {
                    distances[d] = value;
                    // The event name is built from the distance's XML attribute text, indexed by
                    // the enum's integer value, so this depends on DistanceXMLAttribute following
                    // the enum's order.
                    OnPropertyChanged("m" + Speedskating.DistanceXMLAttribute[(int)d]);
                }
            }
        }

        public bool m500
        {
            get
            {
                return distances[Distance.m500];
            }
            set
            {
                if (distances[Distance.m500] != value)
                {
                    distances[Distance.m500] = value;
                    OnPropertyChanged("m500");
                }
            }
        }

        public bool m1000
        {
            get
            {
                return distances[Distance.m1000];
            }
            set
            {
                if (distances[Distance.m1000] != value)
                {
                    distances[Distance.m1000] = value;
                    OnPropertyChanged("m1000");
                }
            }
        }

        public bool m1500
        {
            get
            {
                return distances[Distance.m1500];
            }
            set
            {
                if (distances[Distance.m1500] != value)
                {
                    distances[Distance.m1500] = value;
                    OnPropertyChanged("m1500");
                }
            }
        }

        public bool m3000
        {
            get
            {
                return distances[Distance.m3000];
            }
            set
            {
                if (distances[Distance.m3000] != value)
                {
                    distances[Distance.m3000] = value;
                    OnPropertyChanged("m3000");
                }
            }
        }

        public bool m5000
        {
            get
            {
                return distances[Distance.m5000];
            }
            set
            {
                if (distances[Distance.m5000] != value)
                {
                    distances[Distance.m5000] = value;
                    OnPropertyChanged("m5000");
                }
            }
        }

        public bool m10000
        {
            get
            {
                return distances[Distance.m10000];
            }
            set
            {
                if (distances[Distance.m10000] != value)
                {
                    distances[Distance.m10000] = value;
                    OnPropertyChanged("m10000");
                }
            }
        }

        /// <summary>
        /// Convert distances to XML
        /// </summary>
        /// <returns>XML element representation - does not set any attributes</returns>
        public XElement ToXML()
        {
            XElement root = new XElement("distances");
            // Distances are written in enum order. With none enabled the result is an empty
            // "distances" element.
            foreach (Distance dist in Enum.GetValues(typeof(Distance)))
                if (distances[dist])
                    root.Add(new XElement("distance", new XAttribute("length", Speedskating.DistanceXMLAttribute[(int)dist])));

            return root;
        }

        /// <summary>
        /// Convert distances from XML
        /// </summary>
        /// <param name="root"></param>
        public void FromXML(XElement root)
        {
            // A root with any other name is ignored and leaves the current flags unchanged.
            if (root.Name.LocalName.Equals("distances"))
            { 
                // The flags are collected in a separate map first, so each property is assigned
                // once, with its final value, at the end.
                Dictionary<Distance, bool> distances = new Dictionary<Distance, bool>();

                // Every distance starts off, so distances missing from the XML end up disabled. An
                // empty element turns all of them off.
                foreach (Distance dist in Enum.GetValues(typeof(Distance)))
                    distances[dist] = false;

                var ds =
                    from XElement d in root.Elements("distance")
                    select d;

                foreach (XElement d in ds)
                {
                    // A missing length attribute or a non-numeric value throws before any flag is
                    // changed, because the assignments only happen after the loop.
                    uint len = uint.Parse(d.Attribute("length").Value);
                    Distance dist;

                    switch (len)
                    {
                        case 500: dist = Distance.m500; break;
                        case 1000: dist = Distance.m1000; break;
                        case 1500: dist = Distance.m1500; break;
                        case 3000: dist = Distance.m3000; break;
                        case 5000: dist = Distance.m5000; break;
                        case 10000: dist = Distance.m10000; break;
                        // An unrecognised length such as 750 moves on to the next element instead
                        // of failing the whole load.
                        default: continue;
                    }

                    // Listing the same length twice just sets it true again, so duplicates are
                    // harmless.
                    distances[dist] = true;
                }

                // Use the property set so the event  is triggered
                foreach (Distance dist in Enum.GetValues(typeof(Distance)))
                    this[dist] = distances[dist];   
            }
        }
    }
}
