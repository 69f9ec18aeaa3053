using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Speedskating.Data
{
    /// <summary>
    /// Represents a skating age class
    /// </summary>
    public class AgeClass : INotifyPropertyChanged
    {
        /// <summary>
        /// Age class rules types
        /// </summary>
#pragma warning disable 1591
        /// <summary>Use standard ISU age class rules</summary>
        public enum RulesType { Default, Masters };
        /// <summary>String versions of the rules types</summary>
        public static string[] RulesTypeString;
        /// <summary>Map RulesType to RuleTypeString</summary>
        public static Dictionary<RulesType, string> RulesTypeDictionary;
#pragma warning restore 1591
        /// <summary>
        /// Keyed by the highest season age in each band; SortedList keeps keys ascending, so
        /// ClassString meets the narrowest band that still fits first.
        /// </summary>
        private SortedList<byte, AgeClassRule> rules;
        private RulesType rulesType;
        private int JrMaxRacingAge;

        /// <summary>
        /// Constructor with rules type
        /// </summary>
        /// <param name="rt"></param>
        public AgeClass(RulesType rt)
        {
            rules = new SortedList<byte, AgeClassRule>();
            Rules = rt;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public AgeClass() : this(RulesType.Default) { }

        /// <summary>
        /// Get the current RulesType setting
        /// </summary>
        public RulesType Rules
        {
            get
            {
                return rulesType;
            }

            set
            {
                // Also runs when the list is empty, so the first assignment from the constructor
                // fills the rules even though the default field value already equals
                // RulesType.Default.
                if (rules.Count == 0 || rulesType != value)
                {
                    rulesType = value;

                    // Clear before init is required: RuleAdd uses SortedList.Add, which throws on
                    // a duplicate key.
                    rules.Clear();
                    RulesInit(rulesType);
                    OnPropertyChanged("Rules");
                }
            }
        }

        private void RuleAdd(byte seasonAge, string ageString)
        {
            rules.Add(seasonAge, new AgeClassRule(seasonAge, ageString));
        }

        /// <summary>
        /// Masters splits 29-38 into 35/30 bands and moves SA to end at 28; Default keeps SB up to
        /// 38 and SA up to 29. Calling order does not matter, since the SortedList orders by key.
        /// </summary>
        private void RulesInit(RulesType rulesType)
        {
            /* from lowest age to highest */
            RuleAdd(255, "00");
            RuleAdd(98, "95");
            RuleAdd(93, "90");
            RuleAdd(88, "85");
            RuleAdd(83, "80");
            RuleAdd(78, "75");
            RuleAdd(73, "70");
            RuleAdd(68, "65");
            RuleAdd(63, "60");
            RuleAdd(58, "55");
            RuleAdd(53, "50");
            RuleAdd(48, "45");
            RuleAdd(43, "40");
            if (rulesType == RulesType.Masters)
            {
                RuleAdd(38, "35");
                RuleAdd(33, "30");
                RuleAdd(28, "SA");
            }
            else
            {
                RuleAdd(38, "SB");
                RuleAdd(29, "SA");
            }
            RuleAdd(22, "N4");
            RuleAdd(21, "N3");
            RuleAdd(20, "N2");
            RuleAdd(19, "N1");
            RuleAdd(18, "A2");
            RuleAdd(17, "A1");
            RuleAdd(16, "B2");
            RuleAdd(15, "B1");
            RuleAdd(14, "C2");
            RuleAdd(13, "C1");
            RuleAdd(12, "YA");
            RuleAdd(11, "YB");
            RuleAdd(10, "YC");
            RuleAdd(9, "YD");
            RuleAdd(8, "YE");
            RuleAdd(7, "YF");

            // Racing ages 1 through 18 count as junior under both rules types.
            JrMaxRacingAge = 18;
       }

        /// <summary>
        /// Age in completed seasons, with seasons running July to June: both dates are moved to
        /// their season's starting year. Example: born 2000-08-15, competing 2019-03-01 gives
        /// (2019-1) - (2000+1) = 18.
        /// </summary>
        private int RacingAge(DateTime? birthDate, DateTime compDate)
        {
            // 0 doubles as "unknown"; callers treat it as no class and not junior.
            if (birthDate == null)
                return 0;

            int cYear = compDate.Year;
            int bYear = ((DateTime)birthDate).Year;
            if (compDate.Month < 7)  // If before July, subtract 1
                --cYear;
            if (((DateTime)birthDate).Month >= 7) // If July or later, add 1
                ++bYear;

            // Can come out zero or negative for a skater born in or after the competition's
            // season.
            return cYear - bYear;
        }

        /// <summary>
        /// Returns string of the skater's age class
        /// </summary>
        /// <param name="birthDate">Skater's birthdate</param>
        /// <param name="isMale">if true, skater is male</param>
        /// <param name="compDate">comp date</param>
        /// <returns>Age class string</returns>
        public string ClassString(DateTime? birthDate, bool isMale, DateTime compDate)
        {
            int racingAge = RacingAge(birthDate, compDate);
            string cStr = isMale ? "M" : "L";

            // A missing birth date, or one that gives racing age 0, is shown as "?". A negative
            // age matches the first band instead.
            if (racingAge == 0)
                return cStr + '?';
            else
            {
                foreach (KeyValuePair<byte, AgeClassRule> e in rules)
                    if (racingAge <= e.Value.SeasonAge)
                        return cStr + e.Value.AgeString;
                // Only reached for ages above 255; int racing ages can exceed the byte keys.
                return cStr + '?';
            }
        }

        /// <summary>
        /// Returns string of the skater's age class
        /// </summary>
        /// <param name="birthDate">Skater's birthdate</param>
        /// <param name="isMale">if true, skater is male</param>
        /// <returns>Age class string</returns>
        public string ClassString(DateTime? birthDate, bool isMale)
        {
            return ClassString(birthDate, isMale, DateTime.Now);
        }

        /// <summary>
        /// Determine if skater is Junior
        /// </summary>
        /// <param name="birthDate">Skater's birthdate</param>
        /// <param name="compDate">Competition date/time</param>
        /// <returns>true if skater is Junior class</returns>
        public bool IsJunior(DateTime? birthDate, DateTime compDate)
        {
            int racingAge = RacingAge(birthDate, compDate);
            // A racing age of 0, meaning no birth date, is never junior. A negative age still
            // counts as junior.
            if (racingAge != 0 && racingAge <= JrMaxRacingAge)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Determine if skater is Junior as of now
        /// </summary>
        /// <param name="birthDate"></param>
        /// <returns>true if skater is currently Junior class</returns>
        public bool IsJunior(DateTime? birthDate)
        {
            return IsJunior(birthDate, DateTime.Now);
        }

        /// <summary>
        /// RulesTypeString must list names in enum value order, because the cast (int)type indexes
        /// it; adding an enum member without a string throws here.
        /// </summary>
        static AgeClass()
        {
            AgeClass.RulesTypeString = new string[] { "Default", "Masters" };
            RulesTypeDictionary = new Dictionary<RulesType, string>();

            foreach (RulesType type in Enum.GetValues(typeof(RulesType)))
                AgeClass.RulesTypeDictionary.Add(type, AgeClass.RulesTypeString[(int)type]);
        }

        /// <summary>
        /// Standard property change event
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
   }

    /// <summary>
    /// Internal class defining rules for the end of each age band
    /// </summary>
    class AgeClassRule
    {
        /// <summary>
        /// Season age at end of band
        /// Seaso age is age as of July 1
        /// </summary>
        public byte SeasonAge { get; private set; }
        /// <summary>
        /// Age string for band
        /// </summary>
        public string AgeString { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="seasonAge"></param>
        /// <param name="ageString"></param>
        public AgeClassRule(byte seasonAge, string ageString)
        {
            SeasonAge = seasonAge;
            AgeString = ageString;
        }
    }
}
