/*
 * Holds the user preferences read from the application settings. Each is exposed as a property
 * that raises PropertyChanged only when its value changes, and Save writes them all back. The
 * constructor copies each setting through the setters. If a stored path does not exist, it uses
 * the user's documents folder for DirectoryPath and an Images folder beside the running assembly
 * for PrintImagePath. Nothing is persisted until Save is called, and Save then also stores any
 * replacement paths chosen here.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

using Speedskating.Data;
using Speedskating.UI; 

namespace ParticipantList
{
    public class Preferences : INotifyPropertyChanged
    {

        private AgeClass.RulesType ageClassRules;
        private ushort ladiesStartNumber;
        private ushort mensStartNumber;
        private string location;
        private bool printDoB;
        private string printImageLeft;
        private string printImageRight;
        private bool printIndividual;

        private bool cacheLists;

        /// <summary>
        /// Plain auto-properties with no change notification, unlike the properties further down.
        /// </summary>
        public string DirectoryPath { get; set; }
        public string PrintImagePath { get; set; }

        public Preferences()
        {
             // No handler can be attached yet, so the PropertyChanged calls made by these setters
             // reach no one. The rules are stored as a number and cast to the enum here, then back
             // to byte in Save.
             this.AgeClassRules = (AgeClass.RulesType) Properties.Settings.Default.AgeClassRules;
             this.LadiesStartNumber = Properties.Settings.Default.LadiesStartNumber;
             this.MensStartNumber = Properties.Settings.Default.MensStartNumber;
             this.Location = Properties.Settings.Default.Location;
             this.PrintDoB = Properties.Settings.Default.PrintDoB;
             this.PrintImageLeft = Properties.Settings.Default.PrintImageLeft;
             this.PrintImageRight = Properties.Settings.Default.PrintImageRight;
             this.PrintIndividual = Properties.Settings.Default.PrintIndividual;
             this.CacheLists = Properties.Settings.Default.CacheLists;

            this.DirectoryPath = Properties.Settings.Default.DirectoryPath;

            // Validate and change to user's "My documents" folder if the setting isn't valid
            if (!Directory.Exists(this.DirectoryPath))
            {
                this.DirectoryPath = Environment.GetFolderPath(
                    Environment.SpecialFolder.Personal);
            }

            this.PrintImagePath = Properties.Settings.Default.PrintImagePath;
            if (!Directory.Exists(this.PrintImagePath))
            {
                // Uses the folder of the assembly that holds this code, so an Images folder
                // shipped next to the program is used by default.
                this.PrintImagePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    "Images");
            }
        }

        /// <summary>
        /// Copies every field back into the settings store and persists it with a single Save call.
        /// </summary>
        public void Save()
        {
            Properties.Settings.Default.AgeClassRules = (byte) this.AgeClassRules;
            Properties.Settings.Default.LadiesStartNumber = this.LadiesStartNumber;
            Properties.Settings.Default.MensStartNumber = this.MensStartNumber;
            Properties.Settings.Default.Location = this.Location;
            Properties.Settings.Default.PrintDoB = this.PrintDoB;
            Properties.Settings.Default.PrintImageLeft = this.PrintImageLeft;
            Properties.Settings.Default.PrintImageRight = this.PrintImageRight;
            Properties.Settings.Default.PrintIndividual = this.PrintIndividual;
            Properties.Settings.Default.CacheLists = this.CacheLists;
            Properties.Settings.Default.DirectoryPath = this.DirectoryPath;
            Properties.Settings.Default.PrintImagePath = this.PrintImagePath;
            Properties.Settings.Default.Save();
        }
        public AgeClass.RulesType AgeClassRules
        {
            get
            {
                return ageClassRules;
            }
            set
            {
                // Assigning the current value raises no event, so a binding that writes back an
                // unchanged value causes no extra notification.
                if (this.ageClassRules != value)
                {
                    this.ageClassRules = value;
                    this.OnPropertyChanged("AgeClassRules");
                }
            }
        }

        public ushort LadiesStartNumber
        {
            get
            {
                return ladiesStartNumber;
            }
            set
            {
                if (this.ladiesStartNumber != value)
                {
                    this.ladiesStartNumber = value;
                    this.OnPropertyChanged("LadiesStartNumber");
                }
            }
        }

        public ushort MensStartNumber
        {
            get
            {
                return mensStartNumber;
            }  
            set
            {
                if (this.mensStartNumber != value)
                {
                    this.mensStartNumber = value;
                    this.OnPropertyChanged("MensStartNumber");
                }
            }
        }

        public string Location
        {
            get
            {
                return this.location;
            }
            set
            {
                // When the current value is null, any assignment, even null, counts as a change
                // and raises PropertyChanged. Otherwise string.Equals compares ordinally and
                // case-sensitively, so "Rink" to "rink" is a change.
                if (this.location == null || !this.location.Equals(value))
                {
                    this.location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        public bool PrintDoB
        {
            get
            {
                return this.printDoB;
            }
            set
            {
                if (this.printDoB != value)
                {
                    this.printDoB = value;
                    this.OnPropertyChanged("PrintDoB");
                }
            }
        }

        public string PrintImageLeft
        {   
            get
            {
                return this.printImageLeft;
            }
            set
            {
                // Same change rule as Location: a null current value always counts as a change,
                // and otherwise the comparison is ordinal and case-sensitive.
                if (this.printImageLeft == null || !this.printImageLeft.Equals(value))
                {
                    this.printImageLeft = value;
                    this.OnPropertyChanged("PrintImageLeft");
                }
            }
        }

        public string PrintImageRight
        {
            get
            {
                return this.printImageRight;
            }
            set
            {
                // Same change rule as Location: a null current value always counts as a change,
                // and otherwise the comparison is ordinal and case-sensitive.
                if (this.printImageRight == null || !this.printImageRight.Equals(value))
                {
                    this.printImageRight = value;
                    this.OnPropertyChanged("PrintImageRight");
                }
            }
        }

        public bool PrintIndividual
        {
            get
            {
                return this.printIndividual;
            }
            set
            {
                if (this.printIndividual != value)
                {
                    this.printIndividual = value;
                    this.OnPropertyChanged("PrintIndividual");
                }
            }
        }

        /// <summary>
        /// true: keep a cache of skaters across runs of the app; false if not.
        /// This is an optimization control.
        /// </summary>
        public bool CacheLists
        {
            get
            {
                return this.cacheLists;
            }
            set
            {
                // Only the flag is stored here; the cache files themselves are handled elsewhere.
                if (this.cacheLists != value)
                {
                    this.cacheLists = value;
                    this.OnPropertyChanged("CacheLists");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the name of the property passed in, and does nothing when no
        /// handler is attached. Being virtual, it can be overridden by derived classes.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
