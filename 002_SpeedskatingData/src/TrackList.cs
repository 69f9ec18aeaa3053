/*
 * Keeps the tracks in insertion order for enumeration and in an id dictionary for lookup, and
 * reports changes to bound views through CollectionChanged. Every mutation touches both containers
 * so they always hold the same entries. Tracks arrive one at a time through Add, Update and
 * Remove, or in bulk from a "tracks" XML element, which merges by id and raises one Reset. ToXML
 * writes the list back with the same bookkeeping attributes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Linq;
using System.Linq;

namespace Speedskating.Data
{
    public class TrackList : IEnumerable<TrackListEntry>, INotifyCollectionChanged
    {
        /// <summary>
        /// Only FromXML moves LastUpdated and LastID, and only upward, starting from
        /// DateTime.MinValue and 0.
        /// </summary>
        public DateTime LastUpdated
        {
            get;
            private set;
        }

        public UInt16 LastID
        {
            get;
            private set;
        }

        /// <summary>
        /// The list keeps the order used for enumeration and ToXML; the dictionary gives lookup by
        /// id.
        /// </summary>
        private List<TrackListEntry> tracks;
        private Dictionary<UInt16, TrackListEntry> tracksById;

        public TrackList()
        {
            this.LastUpdated = DateTime.MinValue;
            this.LastID = 0;
            this.tracks = new List<TrackListEntry>();
            this.tracksById = new Dictionary<UInt16, TrackListEntry>();
        }

        public void Clear()
        {
            // No Reset is raised when the list is already empty.
            if (this.tracksById.Count > 0)
            {
                this.tracksById.Clear();
                this.tracks.Clear();
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void Add(UInt16 id, String location, bool notify = true)
        {
            Add(new TrackListEntry(id, location), notify);
        }

        public void Add(TrackListEntry track, bool notify = true)
        {
            // Dictionary.Add throws ArgumentException for an id already present; because it runs
            // first, the list is left untouched in that case.
            this.tracksById.Add(track.Id, track);
            this.tracks.Add(track);
            if (notify)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, track));
        }

        /// <summary>
        /// Works as an upsert: an existing id has only its Location replaced, with the same object
        /// given as both new and old item in the Replace event, while an unknown id falls through
        /// to Add.
        /// </summary>
        public void Update(UInt16 id, String location, bool notify = true)
        {
            try
            {
                TrackListEntry track = this.tracksById[id];
                track.Location = location;
                if (notify)
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, track, track));
            }
            catch (KeyNotFoundException)
            {
                Add(id, location, notify);
            }
        }

        public void Update(TrackListEntry newData, bool notify = true)
        {
            Update(newData.Id, newData.Location, notify);
        }

        /// <summary>
        /// An unknown id is ignored and raises no event.
        /// </summary>
        public void Remove(UInt16 id)
        {
            try
            {
                TrackListEntry track = this.tracksById[id];
                this.tracksById.Remove(id);
                this.tracks.Remove(track);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, track));
            }
            catch (KeyNotFoundException) { }
        }

        /// <summary>
        /// Returns null instead of throwing for an unknown id, which FromXML relies on to choose
        /// between Update and Add.
        /// </summary>
        public TrackListEntry this[UInt16 id]
        {
            get
            {
                if (this.tracksById.ContainsKey(id))
                    return this.tracksById[id];
                return null;
            }
        }

        public void FromXML(XElement root)
        {
            if (root.Name.LocalName.Equals("tracks"))
            {
                XAttribute attr = null;

                if ((attr = root.Attribute("lastupdated")) != null)
                {
                    DateTime updated;

                    // An unparseable lastupdated becomes MinValue, which never exceeds the current
                    // value and so leaves LastUpdated unchanged; a bad lastid instead makes
                    // UInt16.Parse throw.
                    try
                    {
                        updated = DateTime.Parse( attr.Value );
                    }
                    catch
                    {
                        updated = DateTime.MinValue;
                    }

                    if ( DateTime.Compare(updated, this.LastUpdated) > 0)
                        this.LastUpdated = updated;
                }

                if ( ( attr = root.Attribute( "lastid" ) ) != null )
                {
                    UInt16 lastid = UInt16.Parse( attr.Value );
                    if ( lastid > this.LastID )
                        this.LastID = lastid;
                }

                IEnumerable<XElement> xtracks =
                    from t in root.Elements( "track" )
                    select t;
                // notify stays false, so each track is merged without its own event and one Reset
                // follows the whole load, even when the element holds no tracks.
                Boolean notify = false;
                foreach ( XElement el in xtracks )
                {
                    // Tracks already held are updated in place, keeping their position and object
                    // identity; tracks absent from the element are kept, not removed.
                    TrackListEntry newData = new TrackListEntry( el );
                    if ( this[ newData.Id ] != null )
                        Update( newData, notify );
                    else
                        Add( newData, notify );
                }
                if ( !notify )
                    OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
            }
        }

        public XElement ToXML()
        {
            // A list that was never loaded writes lastupdated as "0001-01-01 00:00:00" from
            // DateTime.MinValue.
            XElement root = new XElement("tracks", new XAttribute("lastupdated", Speedskating.DBDateAndTime(this.LastUpdated)), new XAttribute("lastid",this.LastID));
            foreach (TrackListEntry track in this.tracks)
                root.Add(track.ToXML());
            return root;
        }

        #region IEnumerable<TrackListEntry> Members

        /// <summary>
        /// Enumerates the live list, so changing the collection during a foreach makes the
        /// enumerator throw.
        /// </summary>
        public IEnumerator<TrackListEntry> GetEnumerator()
        {
            return this.tracks.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.tracks.GetEnumerator();
        }

        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        #endregion
    }
}
