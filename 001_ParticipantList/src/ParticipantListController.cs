/*
 * Ties a main window to one competition being edited. It builds the skater, track and country
 * lists, can restore them from a local cache, and asks the remote service for updates whose
 * replies are applied on the window's dispatcher. Adding a participant starts seed-time requests,
 * at most ten at once; further ids wait in a queue that drains as replies come back. A snapshot
 * taken on new, load and save is compared with the live competition to report unsaved changes.
 * Save and Load write and read the competition as XML. The expected call order is the constructor,
 * then Startup, then Shutdown on exit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Collections.Concurrent;
using System.Linq;
using System.Xml.Linq;

using Speedskating.SSRCApi;
using Speedskating.UI;
using Speedskating.Data;

namespace ParticipantList
{
    /// <summary>
    /// Raises PropertyChanged for IsSkaterListLoaded, SkaterStatus and ParticipantStatus so the
    /// window can bind to them.
    /// </summary>
    class ParticipantListController : INotifyPropertyChanged
    {
        private bool isSkaterListLoaded;
        private string skaterStatus;
        private string participantStatus;
        /// <summary>
        /// Seed-time requests in flight, keyed by skater id. Its size is what caps GetSeedTimes at
        /// ten concurrent requests, and each entry is removed in SeedTimes_GetRequestCompleted.
        /// </summary>
        private ConcurrentDictionary<uint, BestTimesRequest> bestTimesRequests;
        /// <summary>
        /// Skater ids waiting for a free request slot. Each completed reply dequeues at most one of
        /// them.
        /// </summary>
        private ConcurrentQueue<uint> pendingBestTimesRequests;

        public SkaterList Skaters { get; private set; }
        public TrackList Tracks { get; private set; }
        public CountryList Countries { get; private set; }

        public Competition Competition { get; private set; }

        public MainWindow Window { get; private set; }

        public Preferences Preferences { get; private set; }

        public bool SkaterDetailsChanged { get; set; }

        private AgeClass AgeClass { get; set; }
        /// <summary>
        /// The competition as last created, loaded or saved. CompetitionModified compares the live
        /// competition against it.
        /// </summary>
        private OriginalCompetitionInfo StartState { get; set; }

        public ParticipantListController(MainWindow window)
        {
            Window = window;

            Preferences = new Preferences();
            // AgeClass must exist before SkaterList, which takes it, and Competition needs
            // Skaters, so the order of these constructions matters.
            AgeClass = new AgeClass(Preferences.AgeClassRules);

            Skaters = new SkaterList(AgeClass, DateTime.Now);
            Tracks = new TrackList();
            Countries = new CountryList();

            Competition = new Competition(Skaters);
            // The handler is attached before NewCompetition runs, so start-date or seed-period
            // changes raised while resetting already reach Skaters and the seed refresh.
            Competition.PropertyChanged += new PropertyChangedEventHandler(Competition_PropertyChanged);

            bestTimesRequests = new ConcurrentDictionary<uint, BestTimesRequest>();
            pendingBestTimesRequests = new ConcurrentQueue<uint>();

            Preferences.PropertyChanged += new PropertyChangedEventHandler(Preferences_PropertyChanged);

            NewCompetition();
        }

        public void Startup()
        {
            // The cache is read first so the update requests below are built from the cached
            // LastUpdated and LastID values rather than from empty lists.
            ReadCache();
            UpdateCountries();
            UpdateTracks();
            UpdateSkaters();
        }

        public void Shutdown()
        {
            // The cache is written only when CacheLists is on; the preferences are saved in either
            // case.
            WriteCache();
            Preferences.Save();
        }

        public void NewCompetition()
        {
            // Resets the competition, then applies the default location and start numbers from
            // preferences. The snapshot is taken last, so a fresh competition counts as
            // unmodified.
            Competition.Reset();

            // An empty path means "not saved yet". The FilePath setter skips empty values, so the
            // remembered directory is kept.
            FilePath = "";

            Competition.Location = Preferences.Location;
            Competition.Ladies.RaceNumberStart = Preferences.LadiesStartNumber;
            Competition.Men.RaceNumberStart = Preferences.MensStartNumber;
            
            StartState = new OriginalCompetitionInfo(Competition);
            SkaterDetailsChanged = false;
        }

        void Competition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("StartDate"))
            {
                // Keeps the skater list dated to the competition rather than to the moment the
                // list was built.
                Skaters.CompetitionDate = Competition.StartDate;
            }
            else if (e.PropertyName.Equals("SeedStart") || e.PropertyName.Equals("SeedEnd") || e.PropertyName.Equals("ISU"))
            {
                // Seed times depend on the seed period and the ISU flag, so any of these three
                // changes re-requests them for every participant.
                RefreshSeedTimes();
            }
        }

        void Preferences_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("AgeClassRules"))
            {
                AgeClass.Rules = Preferences.AgeClassRules;
            }
            else if (e.PropertyName.Equals("CacheLists") && !Preferences.CacheLists)
            {
                // Turning caching off deletes the cache at once. Turning it on writes nothing
                // until the next Shutdown.
                ListCache.Clear();
            }
        }

        private void ReadCache()
        {
            if (Preferences.CacheLists)
            {
                ListCache.Read(Skaters, Tracks, Countries);
            }
        }
        private void WriteCache()
        {
            if (Preferences.CacheLists)
            {
                ListCache.Write(Skaters, Tracks, Countries);
            }
        }

        //
        // List initialization
        //

        public bool IsSkaterListLoaded
        {
            get { return isSkaterListLoaded; }
            // Raises the event only on an actual change.
            private set
            {
                if (isSkaterListLoaded != value)
                {
                    isSkaterListLoaded = value;
                    OnPropertyChanged("IsSkaterListLoaded");
                }
            }
        }

        public string SkaterStatus
        {
            get { return skaterStatus; }
            // Unlike IsSkaterListLoaded, this setter raises the event even when the value is
            // unchanged. Null clears the status.
            set
            {
                skaterStatus = value;
                OnPropertyChanged("SkaterStatus");
            }
        }

        public string ParticipantStatus
        {
            get { return participantStatus; }
            set
            {
                participantStatus = value;
                OnPropertyChanged("ParticipantStatus");
            }
        }

        public void AddParticipant(SkaterListEntry skater)
        {
            // Only Male == 1 goes to the men's list; any other value, including 0, goes to the
            // ladies. Seed times are requested right after the skater is added.
            if (skater.Male == 1)
            {
                Competition.Men.Add(skater);
            }
            else
            {
                Competition.Ladies.Add(skater);
            }
            GetSeedTimes(skater.Id);
        }

        /// <summary>
        /// No request in flight is cancelled here. A late reply finds no participant, so its times
        /// are discarded and not requested again.
        /// </summary>
        public void RemoveParticipant(Participant participant)
        {
            if (participant.Male == 1)
            {
                Competition.Men.Remove(participant.SkaterId);
            }
            else
            {
                Competition.Ladies.Remove(participant.SkaterId);
            }
        }

        /// <summary>
        /// Every participant's times are cleared and requested again; past ten active requests the
        /// rest go to the pending queue. Ids already in flight are not sent twice: their replies
        /// are judged stale and re-requested in SeedTimes_GetRequestCompleted.
        /// </summary>
        private void RefreshSeedTimes()
        {
            foreach (Participant p in Competition.Ladies)
            {
                p.SeedTimes.Clear();
                GetSeedTimes(p.SkaterId);
            }

            foreach (Participant p in Competition.Men)
            {
                p.SeedTimes.Clear();
                GetSeedTimes(p.SkaterId);
            }
        }

        public bool CompetitionModified
        {
            // Also true after a skater's details were edited, which the snapshot itself does not
            // track.
            get { return StartState.CompetitionModified(Competition) || SkaterDetailsChanged; }
        }

        /// <summary>
        /// Applies every table entry to the whole string. Example: "A/B: C?" becomes "A-B C ": "/"
        /// turns to "-", ":" is dropped, and "?" turns to a space.
        /// </summary>
        private string ReplaceInvalidChars(string n)
        {
            foreach (KeyValuePair<String, String> entry in ReplacementTable)
            {
                n = n.Replace(entry.Key, entry.Value);
            }
            return n;
        }

        /// <summary>
        /// Characters not allowed in Windows file names, each mapped to a substitute. No substitute
        /// is itself a key, so the order in which the dictionary is enumerated does not change the
        /// result.
        /// </summary>
        private static Dictionary<string, string> ReplacementTable = new Dictionary<string, string>()
        {
            { "\\", "-" },
            { "/", "-" },
            { ":", "" },
            { "*", "-" },
            { "?", " " },
            { "&", "+" },
            { "\"", "'" },
            { "<", "[" },
            { ">", "]" },
            { "|", "-" }
        };

        public string DefaultFileName
        {
            get
            {
                // The text from DBDate with every "-" removed, then "_", then the cleaned
                // competition name, or "Participants" when the name is empty. No extension is
                // added here; FileExtension supplies it.
                return Speedskating.Data.Speedskating.DBDate(Competition.StartDate).Replace("-", "") + "_" + (Competition.Name.Equals("") ? "Participants" : ReplaceInvalidChars(Competition.Name));
            }
        }

        private string filePath = "";
        public string FilePath
        {
            get { return filePath; }
            // A non-empty path also stores its directory in Preferences.DirectoryPath, so the
            // directory is saved with the preferences.
            private set
            {
                filePath = value;
                if (!filePath.Equals(""))
                {
                    DirectoryPath = Path.GetDirectoryName(filePath);
                }
            }
        }

        public string DirectoryPath
        {
            get { return Preferences.DirectoryPath; }
            private set { Preferences.DirectoryPath = value; }
        }

        public string FileExtension
        {
            get { return Extension; }
        }

        public bool IsFileNameSet
        {
            get { return !FilePath.Equals(""); }
        }

        private const string Extension = ".cpml";
        /// <summary>
        /// An empty argument means "save to the current FilePath". If both are empty, nothing is
        /// written and the snapshot stays as it was.
        /// </summary>
        public void Save(string saveFilePath = "")
        {
            if (saveFilePath.Equals(""))
            {
                saveFilePath = FilePath;
            }
            if (!saveFilePath.Equals(""))
            {
                if (File.Exists(saveFilePath))
                {
                    // An existing file is removed and created anew rather than overwritten in
                    // place.
                    File.Delete(saveFilePath);
                }
                using (FileStream outputFile = File.Create(saveFilePath))
                {
                    Competition.ToXML().Save(outputFile);
                }

                // After a successful write, the path is remembered and a new snapshot is taken, so
                // CompetitionModified reads false until the next edit.
                FilePath = saveFilePath;

                StartState = new OriginalCompetitionInfo(Competition);
                SkaterDetailsChanged = false;
            }
        }

        /// <summary>
        /// A path that doesn't exist is ignored silently, leaving the current competition
        /// untouched.
        /// </summary>
        public void Load(string loadFilePath)
        {
            if (File.Exists(loadFilePath))
            {
                // Resets to defaults and clears SkaterDetailsChanged before the file's contents
                // are applied.
                NewCompetition();
                using (FileStream inputFile = File.OpenRead(loadFilePath))
                {
                    XElement root = XElement.Load(inputFile);
                    Competition.FromXML(root);
                }

                FilePath = loadFilePath;

                // The snapshot is taken after loading, so the loaded state counts as unmodified.
                StartState = new OriginalCompetitionInfo(Competition);

                // Seed times are requested for every loaded participant.
                RefreshSeedTimes();
            }
        }

        private void UpdateTracks()
        {
            // The request field doubles as a guard: while one update is in flight, further calls
            // do nothing. The completion handler clears the field.
            if (UpdateTracksRequest == null)
            {
                UpdateTracksRequest = new TrackListRequest(Tracks.LastUpdated, Tracks.LastID);
                UpdateTracksRequest.GetRequestCompleted += new GetRequest.GetRequestCompletedHandler(UpdateTracks_GetRequestCompleted);
                UpdateTracksRequest.Execute();
            }
        }

        private void UpdateTracks_GetRequestCompleted(GetRequestCompletedArgs args)
        {
            // A failed request leaves the list as it is.
            if (args.Error == null)
            {
                XElement root = XElement.Load(new StringReader(args.Data));
                // The XML is parsed on the thread that runs the callback, but the list itself is
                // filled on the window's dispatcher at Background priority.
                Window.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new FromXMLDelegate(Tracks.FromXML), root);
            }
            // Cleared on success and on failure alike, so a later call can start a new update.
            UpdateTracksRequest = null;
        }

        private TrackListRequest UpdateTracksRequest;


        private void UpdateCountries()
        {
            // Same guard as in UpdateTracks; countries are requested by last id only.
            if (UpdateCountriesRequest == null)
            {
                UpdateCountriesRequest = new CountryListRequest(Countries.LastID);
                UpdateCountriesRequest.GetRequestCompleted += new GetRequest.GetRequestCompletedHandler(UpdateCountries_GetRequestCompleted);
                UpdateCountriesRequest.Execute();
            }
        }

        private void UpdateCountries_GetRequestCompleted(GetRequestCompletedArgs args)
        {
            if (args.Error == null)
            {
                XElement root = XElement.Load(new StringReader(args.Data));
                Window.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new FromXMLDelegate(Countries.FromXML), root);
            }
            // Cleared even when the request failed.
            UpdateCountriesRequest = null;
        }

        private CountryListRequest UpdateCountriesRequest;


        private void UpdateSkaters()
        {
            if (UpdateSkatersRequest == null)
            {
                // This status is set before the request starts and cleared in the completion
                // handler whatever the outcome.
                SkaterStatus = "Updating skater list";
                UpdateSkatersRequest = new SkaterListRequest(Skaters.LastUpdated, Skaters.LastID);
                UpdateSkatersRequest.GetRequestCompleted += new GetRequest.GetRequestCompletedHandler(UpdateSkaters_GetRequestCompleted);
                UpdateSkatersRequest.Execute();
            }
        }

        private void UpdateSkaters_GetRequestCompleted(GetRequestCompletedArgs args)
        {
            SkaterStatus = null;
            if (args.Error == null)
            {
                XElement root = XElement.Load(new StringReader(args.Data));
                Window.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new FromXMLDelegate(Skaters.FromXML), root);
                // Set as soon as the fill is queued, which is before the dispatcher has actually
                // run it.
                IsSkaterListLoaded = true;
            }
            UpdateSkatersRequest = null;
        }

        private SkaterListRequest UpdateSkatersRequest;

        //
        // Seed times
        //

        private void GetSeedTimes(uint skaterId)
        {
            // Ids carrying NEW_SKATER_FLAG are skipped entirely: no request is sent and the status
            // is not updated.
            if ((skaterId & Competition.NEW_SKATER_FLAG) == 0)
            {
                // Up to ten requests run at once; with ten active, an eleventh id goes to the
                // pending queue. An id that is already active while there is room is neither sent
                // again nor queued.
                if (bestTimesRequests.Count < 10)
                {
                    if (!bestTimesRequests.ContainsKey(skaterId))
                    {
                        BestTimesRequest r = new BestTimesRequest(skaterId, Competition.SeedStart, Competition.SeedEnd, Competition.ISU);
                        r.GetRequestCompleted += new GetRequest.GetRequestCompletedHandler(SeedTimes_GetRequestCompleted);
                        // The request is stored before Execute, so even a fast reply finds its
                        // entry to remove.
                        bestTimesRequests[skaterId] = r;
                        r.Execute();
                    }
                }
                else if (!pendingBestTimesRequests.Contains(skaterId))
                {
                    pendingBestTimesRequests.Enqueue(skaterId);
                }

                // Shows the active and pending counts after this call.
                ParticipantStatus = "Retrieving seed times (Active=" + bestTimesRequests.Count + ", Pending=" + pendingBestTimesRequests.Count() + ")";
            }
        }

        private void SeedTimes_GetRequestCompleted(GetRequestCompletedArgs args)
        {
            // Replies arrive on a worker thread, so they are handled on the window's dispatcher,
            // after any list fill queued before them.
            if (!Window.Dispatcher.CheckAccess())
            {
                Window.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new GetRequest.GetRequestCompletedHandler(SeedTimes_GetRequestCompleted), args);
                return;
            }

            // The skater id comes from the request, so a failed or unreadable reply still frees
            // its entry in bestTimesRequests.
            BestTimesRequest r = (BestTimesRequest)args.Request;
            uint skaterId = r.Skater;
            // A reply to a request sent before the seed period or the ISU flag changed is stale:
            // its times are dropped and asked for again.
            bool stale = r.StartDate != Competition.SeedStart || r.EndDate != Competition.SeedEnd || r.ISU != Competition.ISU;
            // Looks in the ladies' list first, then the men's. The result is null if the skater
            // was removed while the request was out.
            Participant p = Competition.Ladies[skaterId];
            if (p == null)
            {
                p = Competition.Men[skaterId];
            }
            if (p != null && args.Error == null && !stale)
            {
                p.SeedTimes.FromXML(XElement.Load(new StringReader(args.Data)), Tracks);
            }

            // The entry is removed before any re-request; otherwise GetSeedTimes would still see
            // the id as active and skip it.
            bestTimesRequests.TryRemove(skaterId, out r);
            if (p != null && stale)
            {
                GetSeedTimes(skaterId);
            }

            // Each completed reply starts at most one pending id, which keeps the active count at
            // ten or fewer. That call also updates the status.
            if (pendingBestTimesRequests.Count > 0)
            {
                if (pendingBestTimesRequests.TryDequeue(out skaterId))
                {
                    GetSeedTimes(skaterId);
                }
            }
            else if (bestTimesRequests.Count > 0)
            {
                ParticipantStatus = "Retrieving seed times (Active=" + bestTimesRequests.Count + ", Pending=" + pendingBestTimesRequests.Count() + ")";
            }
            else
            {
                // The status is cleared only once nothing is active or pending.
                ParticipantStatus = null;
            }
        }

        /// <summary>
        /// Matches the lists' FromXML methods so they can be handed to Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void FromXMLDelegate(XElement root);

        //
        // Property changed
        //

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run on the thread of the setter that calls this, which is the request callback
        /// thread for SkaterStatus and IsSkaterListLoaded.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }

    /// <summary>
    /// Holds the values CompetitionModified checks: name, location, dates, seed period, ISU flag,
    /// start numbers, the distance selection for each gender, and the participant ids.
    /// </summary>
    class OriginalCompetitionInfo
    {
        private String Name { get; set; }
        private String Location { get; set; }

        private DateTime StartDate { get; set; }
        private DateTime EndDate { get; set; }
        private DateTime SeedStart { get; set; }
        private DateTime SeedEnd { get; set; }
        private bool ISU { get; set; }

        private List<uint> Ladies;
        private List<uint> Men;

        private CompetitionDistances LadiesDistances;
        private CompetitionDistances MensDistances;

        private UInt16 LadiesStartNumber { get; set; }
        private UInt16 MensStartNumber { get; set; }

        public OriginalCompetitionInfo(Competition c)
        {
            Name = c.Name;
            Location = c.Location;
            StartDate = c.StartDate;
            EndDate = c.EndDate;
            SeedStart = c.SeedStart;
            SeedEnd = c.SeedEnd;
            ISU = c.ISU;

            LadiesStartNumber = c.Ladies.RaceNumberStart;
            MensStartNumber = c.Men.RaceNumberStart;

            // The constructor arguments are placeholders in effect: every Distance value is then
            // copied from the competition.
            LadiesDistances = new CompetitionDistances(true, true, true, true, true, true);
            MensDistances = new CompetitionDistances(true, true, true, true, true, true);

            foreach (Speedskating.Data.Speedskating.Distance d in Enum.GetValues(typeof(Speedskating.Data.Speedskating.Distance)))
            {
                LadiesDistances[d] = c.LadiesDistances[d];
                MensDistances[d] = c.MensDistances[d];
            }

            // Only ids are kept, so edits to a participant's other details go unnoticed here; the
            // controller ORs in SkaterDetailsChanged to cover them.
            Ladies = new List<uint>();
            foreach (Participant p in c.Ladies)
            {
                Ladies.Add(p.SkaterId);
            }

            Men = new List<uint>();
            foreach (Participant p in c.Men)
            {
                Men.Add(p.SkaterId);
            }
        }

        /// <summary>
        /// Returns true at the first difference found. Cheaper scalar fields are checked before the
        /// participant lists.
        /// </summary>
        public bool CompetitionModified(Competition c)
        {
            if (!Name.Equals(c.Name))
            {
                return true;
            }
            if (!Location.Equals(c.Location))
            {
                return true;
            }

            // DateTime.Compare compares ticks only and ignores DateTimeKind.
            if (DateTime.Compare(StartDate, c.StartDate) != 0)
            {
                return true;
            }

            if (DateTime.Compare(EndDate, c.EndDate) != 0)
            {
                return true;
            }

            if (DateTime.Compare(SeedStart, c.SeedStart) != 0)
            {
                return true;
            }

            if (DateTime.Compare(SeedEnd, c.SeedEnd) != 0)
            {
                return true;
            }

            if (ISU != c.ISU)
            {
                return true;
            }

            if (LadiesStartNumber != c.Ladies.RaceNumberStart)
            {
                return true;
            }
            if (MensStartNumber != c.Men.RaceNumberStart)
            {
                return true;
            }

            foreach (Speedskating.Data.Speedskating.Distance d in Enum.GetValues(typeof(Speedskating.Data.Speedskating.Distance)))
            {
                if (LadiesDistances[d] != c.LadiesDistances[d])
                {
                    return true;
                }
                if (MensDistances[d] != c.MensDistances[d])
                {
                    return true;
                }
            }

            // An equal count plus every snapshot id still being present means the same set of
            // skaters. Order is not compared, so a reordered list counts as unmodified.
            if (Ladies.Count != c.Ladies.Count())
            {
                return true;
            }
            foreach (uint id in Ladies)
            {
                if (c.Ladies[id] == null)
                {
                    return true;
                }
            }

            if (Men.Count != c.Men.Count())
            {
                return true;
            }
            foreach (uint id in Men)
            {
                if (c.Men[id] == null)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
