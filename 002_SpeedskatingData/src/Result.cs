/*
 * Holds a result on one distance as free-text time, date, location and name strings, with the
 * distance fixed at construction. Each setter raises PropertyChanged only when the new text
 * differs from the stored text.
 */
using System;
using System.ComponentModel;

namespace Speedskating.Data
{
    public class Result : INotifyPropertyChanged
    {
        public Speedskating.Distance Distance { get; private set; }
        /// <summary>
        /// Fields start as "" so the constructor's first setter calls have a non-null value to
        /// compare against. Passing "" raises no event.
        /// </summary>
        private string time = "";
        private string date = "";
        private string location = "";
        private string name = "";

        public Result(Speedskating.Distance distance, string time = "", string date = "", string location = "", string name = "")
        {
            this.Distance = distance;
            this.Time = time;
            this.Date = date;
            this.Location = location;
            this.Name = name;
        }

        public string Time
        {
            get { return this.time; }
            set
            {
                // The comparison is ordinal and case-sensitive, so "1:23.45" and "1:23.45 " count
                // as different.
                if (!this.time.Equals(value))
                {
                    this.time = value;
                    this.OnPropertyChanged("Time");
                }
            }
        }

        public string Date
        {
            get { return this.date; }
            set
            {
                if (!this.date.Equals(value))
                {
                    this.date = value;
                    this.OnPropertyChanged("Date");
                }
            }
        }

        public string Location
        {
            get { return this.location; }
            set
            {
                if (!this.location.Equals(value))
                {
                    this.location = value;
                    this.OnPropertyChanged("Location");
                }
            }
        }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (!this.name.Equals(value))
                {
                    this.name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public void Clear()
        {
            // Empties every text field, and only fields that held text raise PropertyChanged, each
            // separately.
            this.Time = "";
            this.Date = "";
            this.Location = "";
            this.Name = "";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed between the null check and the call from
            // causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
