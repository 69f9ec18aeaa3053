/*
 * Shows a title and message in a window, with a details area filled from the optional text or
 * collapsed when none is given; the OK button closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Speedskating.UI
{
    /// <summary>
    /// Interaction logic for InfoBox.xaml
    /// </summary>
    public partial class InfoBox : Window
    {
        public InfoBox(string title, string info, string details = null)
        {
            InitializeComponent();

            this.Title = (title == null ? "Information" : title);
            this.Info.Content = info;

            // Only null collapses the area; an empty string still shows it, just blank.
            if (details != null)
            {
                this.Details.Text = details;
            }
            else // Hide it
            {
                this.DetailsArea.Visibility = Visibility.Collapsed;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
