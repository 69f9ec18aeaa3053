/*
 * Edits a Preferences object in a dialog window whose DataContext is that object, so bound
 * controls change it directly. The left and right report images are picked through a shared
 * file-dialog helper. The age-class combo box is filled from the rule names and mapped to the
 * preferences' rule type by index. Its selection is written back only in the closing handler, not
 * on each change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Win32;
using Speedskating.Reports;
using Speedskating.Data;

namespace ParticipantList
{
    /// <summary>
    /// Interaction logic for PreferencesEditor.xaml
    /// </summary>
    public partial class PreferencesEditor : Window {
        private Preferences Preferences { get; set; }


        public PreferencesEditor(Preferences preferences) {
            InitializeComponent();
            this.Preferences = preferences;
            this.DataContext = preferences;
            // The order of RulesTypeString must match the RulesType enum values, because the
            // selection is converted by casting the index in both directions.
            AgeClassRules.ItemsSource = AgeClass.RulesTypeString;
            AgeClassRules.SelectedIndex = (int)Preferences.AgeClassRules;
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            Preferences.AgeClassRules = (AgeClass.RulesType)AgeClassRules.SelectedIndex;
        }

        /// <summary>
        /// Returns the chosen file, or filePath unchanged when the dialog is cancelled. With no
        /// current image the dialog opens in the last image folder; otherwise it opens on the
        /// current file.
        /// </summary>
        private String ReportImageSelect(String filePath = "") {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckPathExists = true;
            dlg.AddExtension = true;
            if (filePath.Equals("")) {
                dlg.InitialDirectory = Preferences.PrintImagePath;
            }
            else {
                dlg.FileName = filePath;
            }
            if (dlg.ShowDialog(this) == true) {
                // Stores the folder so the next pick with no current image starts there.
                Preferences.PrintImagePath = System.IO.Path.GetDirectoryName(dlg.FileName);
                return dlg.FileName;
            }
            else {
                return filePath;
            }
        }

        private void PrintImageLeft_Click(object sender, RoutedEventArgs e) {
            Preferences.PrintImageLeft = ReportImageSelect(Preferences.PrintImageLeft);
        }

        private void PrintImageRight_Click(object sender, RoutedEventArgs e) {
            Preferences.PrintImageRight = ReportImageSelect(Preferences.PrintImageRight);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

    }
}
