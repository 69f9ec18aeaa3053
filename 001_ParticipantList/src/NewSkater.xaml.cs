/*
 * A dialog that edits a Participant in place. The window binds straight to the passed object,
 * keeps a copy of its starting values and offers the countries sorted by abbreviation. Cancel
 * copies the saved fields back and closes. OK checks a changed race number against the start of
 * the range and through Participants.AssignRaceNumber; on error it reverts the number and stays
 * open, and otherwise it closes with DialogResult true.
 */
using System.Linq;
using System.Windows;

using Speedskating.Data;
using Speedskating.UI;

namespace ParticipantList
{
    /// <summary>
    /// Interaction logic for NewSkater.xaml
    /// </summary>
    public partial class NewSkater : Window
    {
        private Participants Participants { get; set; }
        private Participant OrigValues { get; set; }
        private Participant Participant { get; set; }

        public NewSkater(Participant p, Participants participants, CountryList countries)
        {
            InitializeComponent();
            this.DataContext = p;
            // The copy is taken before any edit, because the bindings write directly into p and
            // Cancel needs the starting values.
            this.OrigValues = new Participant(p);
            this.Participants = participants;
            this.Participant = p;

            // A deferred LINQ query; it is evaluated when the Country control enumerates its
            // ItemsSource.
            var sortedCountries = from entry in countries
                                  orderby entry.Abbrev
                                  select entry;
            this.Country.ItemsSource = sortedCountries;
        }

        /// <summary>
        /// Restores the seven listed fields and closes without setting DialogResult, so a
        /// ShowDialog caller gets false.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Participant.GivenName = this.OrigValues.GivenName;
            this.Participant.FamilyName = this.OrigValues.FamilyName;
            this.Participant.Suffix = this.OrigValues.Suffix;
            this.Participant.Country = this.OrigValues.Country;
            this.Participant.DateOfBirth = this.OrigValues.DateOfBirth;
            this.Participant.AgeClass = this.OrigValues.AgeClass;
            this.Participant.RaceNumber = this.OrigValues.RaceNumber;
            this.Close();
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // The number is validated only when it changed. Example: with RaceNumberStart 100,
            // entering 57 shows the range error and puts the original number back.
            if (this.Participant.RaceNumber != this.OrigValues.RaceNumber)
            {
                // Validate new race number
                if (this.Participant.RaceNumber < this.Participants.RaceNumberStart)
                {
                    Window message = new CancelMessage("Race Number Error",
                        "Race #" + this.Participant.RaceNumber + " out of range (starts at #" +
                        this.Participants.RaceNumberStart + ")",
                        System.Windows.MessageBoxImage.Error,
                        "OK"
                        );
                    message.Owner = this;
                    message.ShowDialog();

                    this.Participant.RaceNumber = this.OrigValues.RaceNumber;
                    return;
                }
                else
                {
                    try
                    {
                        // Race number validation happens within the Participant class
                        // via the Participants class. 
                        ushort num = this.Participant.RaceNumber;
                        // The original number is restored before the call, so AssignRaceNumber
                        // sees the participant still holding its old number and gets the new one
                        // as an argument. On a duplicate the catch block restores it again.
                        this.Participant.RaceNumber = this.OrigValues.RaceNumber;
                        this.Participants.AssignRaceNumber(this.Participant, num);
                    }
                    catch (RaceNumberDuplicateException x)
                    {
                        Window message = new CancelMessage("Duplicate Race Number",
                            x.Message,
                            System.Windows.MessageBoxImage.Error,
                            "OK"
                            );
                        message.Owner = this;
                        message.ShowDialog();

                        this.Participant.RaceNumber = this.OrigValues.RaceNumber;
                        return;
                    }
                }
            }

            // A true DialogResult tells the ShowDialog caller that the edits, now already in p,
            // were accepted.
            this.DialogResult = true;
            this.Close();
            return;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts keyboard focus on the family name field as soon as the window opens.
            this.FamilyName.Focus();
        }
    }
}
