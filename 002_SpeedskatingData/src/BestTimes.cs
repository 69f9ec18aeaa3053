/*
 * Keeps one best-time Result per skating distance and converts the set to and from a "besttimes"
 * XML element. The constructor creates an entry for every Distance value, and Clear, the indexers,
 * ToXML and FromXML all use that same dictionary. FromXML clears first and then fills the entries
 * from "result" children, so it replaces the data rather than merging into it. ToXML writes only
 * distances that have a time, and FromXML can read those elements back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Distance = Speedskating.Data.Speedskating.Distance;

namespace Speedskating.Data
{
    /// <summary>
    /// A skaters best times at all distances
    /// </summary>
    public class BestTimes
    {
        /// <summary>
        /// One entry per Distance value, created in the constructor and never removed, so lookups
        /// by any defined distance always find an entry.
        /// </summary>
        private Dictionary<Distance, Result> results;

        /// <summary>
        /// Constructor
        /// </summary>
        public BestTimes()
        {
            results = new Dictionary<Distance, Result>();
            // Prefilling every distance lets the indexer, the m500…m10000 properties and Clear
            // read results[dist] without checking that the key exists.
            foreach (Distance dist in Enum.GetValues(typeof(Distance)))
            {
                results.Add(dist, new Result(dist, "", "", "", ""));
            }
        }

        /// <summary>
        /// Clear all times
        /// </summary>
        public void Clear()
        {
            foreach (Distance dist in Enum.GetValues(typeof(Distance)))
            {
                // Each existing Result is cleared in place, so references already handed out by
                // the indexer stay valid.
                results[dist].Clear();
            }
        }

        /// <summary>
        /// Get bet times for specified distance
        /// </summary>
        /// <param name="d">Distance</param>
        /// <returns>Distance Results</returns>
#pragma warning disable 1591
        public Result this[Distance d]
        {
            get
            {
                return results[d];
            }
        }

        public Result m500 { get { return results[Distance.m500]; } }
        public Result m1000 { get { return results[Distance.m1000]; } }
        public Result m1500 { get { return results[Distance.m1500]; } }
        public Result m3000 { get { return results[Distance.m3000]; } }
        public Result m5000 { get { return results[Distance.m5000]; } }
        public Result m10000 { get { return results[Distance.m10000]; } }
#pragma warning restore 1591

        /// <summary>
        /// Serialize a BestTimes object to XML
        /// </summary>
        /// <param name="skaterId">skater id to include in the XML</param>
        /// <returns>XElement with serialized data</returns>
        public XElement ToXML(uint skaterId=0)
        {
            XElement root = new XElement("besttimes");
            if (skaterId != 0)
                root.Add(new XAttribute("skaterid", skaterId));

            foreach (Distance dist in Enum.GetValues(typeof(Distance)))
            {
                // A distance with an empty time is treated as unset and left out entirely,
                // including its date, location and name.
                if (!results[dist].Time.Equals(""))
                {
                    // The distance is written as the enum's byte value, which is the same number
                    // FromXML parses and range-checks.
                    XElement result =
                        new XElement("result",
                            new XElement("distance", (byte)dist),
                            new XElement("time", results[dist].Time));
                    if (!results[dist].Date.Equals(""))
                        result.Add(new XElement("printdate", results[dist].Date));
                    if (!results[dist].Location.Equals(""))
                        result.Add(new XElement("location", results[dist].Location));
                    if (!results[dist].Name.Equals(""))
                        result.Add(new XElement("name", results[dist].Name));
                    root.Add(result);
                }
            }

            return root;
        }

        /// <summary>
        /// Deserialize a BestTimes object from an XML stream
        /// </summary>
        /// <param name="root">XMLStream</param>
        /// <param name="tracks">track list to resolve trackId references</param>
        public void FromXML(XElement root, TrackList tracks=null)
        {
            if (root.Name.LocalName.Equals("besttimes"))
            {
                Clear();

                // This local shadows the field, which is why the assignments below go through
                // this.results.
                var results =
                    from XElement r in root.Elements("result")
                    select r;

                foreach (XElement result in results)
                {
                    byte b;

                    // Out-of-range or non-numeric values are skipped silently; a missing distance
                    // element throws.
                    if (byte.TryParse(result.Element("distance").Value, out b) &&
                        b >= (byte)Distance.m500 && b <= (byte)Distance.m10000)
                    {
                        Distance dist = (Distance)b;
                        XElement elem;
                        DateTime date;

                        // The time element is required for a distance that passed the check, and
                        // reading Value from a missing element throws.
                        this.results[dist].Time = result.Element("time").Value;

                        // A parseable "date" element wins and is reformatted through FormatDate;
                        // otherwise "printdate" is copied as written. ToXML only writes printdate,
                        // so data it produced takes the second branch.
                        if ((elem = result.Element("date")) != null && DateTime.TryParse(elem.Value, out date))
                            this.results[dist].Date = Speedskating.FormatDate(date, false);
                        else if ((elem = result.Element("printdate")) != null)
                            this.results[dist].Date = elem.Value;

                        // With a track list and a "track" element, the location is resolved from
                        // the track ID and a "location" element is ignored. An unknown ID gives an
                        // empty location, and a non-numeric ID throws from ushort.Parse.
                        if (tracks != null && (elem = result.Element("track")) != null)
                        {
                            ushort trackId = ushort.Parse(elem.Value);
                            this.results[dist].Location =  tracks[trackId] != null ? tracks[trackId].Location : "";
                        }
                        else if ((elem = result.Element("location")) != null)
                            this.results[dist].Location = elem.Value;

                        if ((elem = result.Element("name")) != null)
                            this.results[dist].Name = elem.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve skater ID from a serlialized besttimes object
        /// </summary>
        /// <param name="root"></param>
        /// <returns></returns>
        public static uint SkaterIdFromXML(XElement root)
        {
            // Returns 0 when the root is not "besttimes" or has no skaterid attribute. This
            // matches ToXML, which leaves the attribute out for ID 0.
            uint skaterId = 0;

            if (root.Name.LocalName.Equals("besttimes"))
            {
                XAttribute a;
                // A present but non-numeric attribute throws from uint.Parse instead of returning
                // 0.
                if ((a = root.Attribute("skaterid")) != null)
                    skaterId = uint.Parse(a.Value); 
            }

            return skaterId;
        }
   }
}
