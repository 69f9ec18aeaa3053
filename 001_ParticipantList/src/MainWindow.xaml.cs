/*
 * Main window of a participant-list editor for a skating competition. It lets the user pick
 * skaters from a searchable, filterable list into separate ladies' and men's participant grids,
 * edit them in a dialog, and show or hide distance columns. It also handles new, open, save,
 * save-as and report commands. The window sends every data change through the controller, which
 * also serves as the data context for bindings. Window position and the width of the skater list
 * are restored from application settings at startup and written back when the window closes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;

using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;

using Speedskating.Data;
using Speedskating.UI;
using Speedskating.SSRCApi;
using Speedskating.Reports;

namespace ParticipantList
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {    
    /// <summary>
    /// Created in the constructor before anything that reads Countries or Competition, so it is set
    /// for the life of the window.
    /// </summary>
    private ParticipantListController Controller { get; set; }

    /// <summary>
    /// The search and filter helpers are held in fields so they stay referenced for as long as the
    /// window exists.
    /// </summary>
    private XamDataGridSearch skaterSearch;
    private XamDataGridSearch ladiesSearch;
    private XamDataGridSearch mensSearch;
    private XamDataGridFilter skaterFilter;
    
    /// <summary>
    /// Static, so the cached dimensions are shared by every MainWindow in the process and read from
    /// settings at most once while the screen area is unchanged.
    /// </summary>
    private static WindowDimensions StartDimensions;

    public MainWindow()
    {
      InitializeComponent();

      // Manual placement is used only when stored dimensions exist; otherwise the startup location
      // set in XAML applies.
      if (StartDimensionsGet() != null)
      {
        this.WindowStartupLocation = WindowStartupLocation.Manual;
        this.Left = StartDimensions.Left;
        this.Top = StartDimensions.Top;
        this.Width = StartDimensions.Width;
        this.Height = StartDimensions.Height;
      }

      LayoutGrid.ColumnDefinitions[0].Width = new GridLength(Properties.Settings.Default.SkaterListWidth);

      // The controller must exist before BuildCountryFilterItems, which reads
      // Controller.Countries.
      Controller = new ParticipantListController(this);
      this.DataContext = Controller;

      skaterSearch = new XamDataGridSearch(skatersGrid);
      ladiesSearch = new XamDataGridSearch(ladiesGrid);
      mensSearch = new XamDataGridSearch(mensGrid);

      // The values 0 and 1 match the skater's Male field, the same encoding AddParticipants tests
      // with Male == 1.
      skaterGenderFilter.AddItem(new FilterToolItem("Female", 0));
      skaterGenderFilter.AddItem(new FilterToolItem("Male", 1));

      skaterFilter = new XamDataGridFilter(skatersGrid);
      skaterFilter.Add(skaterGenderFilter);

      BuildCountryFilterItems();
      skaterFilter.Add(skaterCountryFilter);

      // Subscribing after the first build means later changes to the country list rebuild the
      // filter.
      Controller.Countries.CollectionChanged += this.Countries_CollectionChanged;
    }

    /// <summary>
    /// Each country becomes a filter item that shows its display name and filters on its
    /// abbreviation, in alphabetical order of abbreviation.
    /// </summary>
    private void BuildCountryFilterItems()
    {
      foreach (CountryListEntry c in Controller.Countries.OrderBy(c => c.Abbrev))
      {
        skaterCountryFilter.AddItem(new FilterToolItem(c.DisplayName, c.Abbrev));
      }
    }

    /// <summary>
    /// Rebuilds the whole item list on every change, whatever the change type, so the filter always
    /// matches the current collection.
    /// </summary>
    private void Countries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      skaterCountryFilter.ClearItems();
      BuildCountryFilterItems();
    }

    /// <summary>
    /// Adds every selected skater through the controller. Afterwards it switches to the tab of the
    /// last skater added. For example, selecting a woman and then a man leaves the men's tab
    /// selected.
    /// </summary>
    private void AddParticipants()
    {
      // Stays null when no data record is selected, and in that case the current tab is left
      // unchanged.
      bool? male = null;

      foreach (Record record in skatersGrid.SelectedItems.Records)
      {
        // Only data records carry a skater; any other kind of selected record is skipped.
        if (record is DataRecord)
        {
          SkaterListEntry skater = (SkaterListEntry)((DataRecord)record).DataItem;

          Controller.AddParticipant(skater);
          male = (skater.Male == 1);
        }
      }

      // Clearing the selection means a second Enter or double-click finds nothing selected and
      // adds nothing again.
      skatersGrid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);

      if (male != null)
      {
        ParticipantsTabs.SelectedItem = ((bool)male ? MensTab : LadiesTab);
      }
    }

    /// <summary>
    /// Removes each selected participant through the controller, so the controller, not the grid,
    /// decides how the collection changes.
    /// </summary>
    private void RemoveParticipants(XamDataGrid grid)
    {
      foreach (Record record in grid.SelectedItems.Records)
      {
        if (record is DataRecord)
        {
          Participant p = (Participant)((DataRecord)record).DataItem;

          Controller.RemoveParticipant(p);
        }
      }

      grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
    }

    /// <summary>
    /// Opens one edit dialog per selected record, one after another. The grid's DataSource must be
    /// a Participants collection, because the cast requires it.
    /// </summary>
    private void EditParticipants(XamDataGrid grid)
    {
      Participants participants = (Participants)grid.DataSource;

      foreach (Record record in grid.SelectedItems.Records)
      {
        if (record is DataRecord)
        {
          Participant p = (Participant)((DataRecord)record).DataItem;
          bool? result = EditParticipant(p, participants);

          // Only a confirmed dialog marks details as changed. A cancelled one leaves the flag as
          // it was, and nothing here resets it.
          if (result == true)
          {
            Controller.SkaterDetailsChanged = true;
          }
        }
      }

      grid.ExecuteCommand(DataPresenterCommands.ClearAllSelected);
    }

    /// <summary>
    /// Returns true when the caller may go ahead with discarding the current competition, and false
    /// when the user cancels. If the user chooses Yes, the result depends on Save, so a failed save
    /// also stops the caller.
    /// </summary>
    private bool QueryAndSave()
    {
      if (Controller.CompetitionModified)
      {
        // Cancel is the default button, and an unnamed competition is shown as "Competition".
        MessageBoxResult result = MessageBox.Show(
                                    "Save changes to " + (Controller.Competition.Name.Equals("") ? "Competition" : Controller.Competition.Name) + "?",
                                    "Save and Continue",
                                    MessageBoxButton.YesNoCancel,
                                    MessageBoxImage.Question,
                                    MessageBoxResult.Cancel);

        if (result == MessageBoxResult.Yes)
        {
          return Save();
        }
        else if (result == MessageBoxResult.No)
        {
          return true;
        }
        else
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// The competition is replaced only after any unsaved changes are saved or discarded.
    /// </summary>
    private void New()
    {
      if (QueryAndSave())
      {
        Controller.NewCompetition();
        CompName.Focus();
      }
    }

    /// <summary>
    /// Falls back to the Save As dialog when no file name has been chosen yet. A failure is shown
    /// to the user and reported as false instead of being thrown.
    /// </summary>
    private bool Save()
    {
      if (!Controller.IsFileNameSet)
      {
        return SaveAs();
      }

      try
      {
        Controller.Save("");
        return true;
      }
      catch (Exception ex)
      {
        InfoBox ib = new InfoBox("Save Failed", "Unable to save competition", ex.Message);
        ib.ShowDialog();
        return false;
      }
    }

    /// <summary>
    /// Asks for a target file, starting in the controller's directory with its default name, and
    /// saves there. If the user cancels or the save throws, it returns false.
    /// </summary>
    private bool SaveAs()
    {
      Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

      dlg.InitialDirectory = Controller.DirectoryPath;
      dlg.FileName = Controller.DefaultFileName;
      dlg.AddExtension = true;
      dlg.DefaultExt = Controller.FileExtension;
      // The filter string has two entries, the competition extension and all files. For example,
      // an extension of ".abc" gives "Competition Files (*.abc)|*.abc|All files (*.*)|*.*".
      dlg.Filter = "Competition Files (*" + Controller.FileExtension + ")|*" + Controller.FileExtension + "|All files (*.*)|*.*";
      dlg.FilterIndex = 1;
      dlg.CheckPathExists = true;

      bool? result = dlg.ShowDialog(this);

      if (result == true)
      {
        try
        {
          Controller.Save(dlg.FileName);
          result = true;
        }
        catch (Exception ex)
        {
          InfoBox ib = new InfoBox("Save As Failed", "Unable to save competition", ex.Message);
          ib.ShowDialog();
          result = false;
        }
      }
      else
      {
        return false;
      }

      // Reached only after the dialog was confirmed, and by then result has been set to true or
      // false.
      return (bool)result;
    }

    /// <summary>
    /// Asks about unsaved changes first, so cancelling at that prompt leaves the current
    /// competition open.
    /// </summary>
    private void Open()
    {
      if (QueryAndSave())
      {
        Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

        dlg.InitialDirectory = Controller.DirectoryPath;
        dlg.AddExtension = true;
        dlg.DefaultExt = Controller.FileExtension;
        dlg.Filter = "Competition Files (*" + Controller.FileExtension + ")|*" + Controller.FileExtension + "|All files (*.*)|*.*";
        dlg.FilterIndex = 1;
        dlg.CheckPathExists = true;

        bool? result = dlg.ShowDialog(this);

        if (result == true)
        {
          Controller.Load(dlg.FileName);
          skatersGrid.Focus();
        }
      }
    }

    /// <summary>
    /// Builds a participants report for the current competition. It uses the saved file path if one
    /// exists, or else the default file name in the controller's directory.
    /// </summary>
    private void GenerateReport()
    {
      ReportConfig reportConfig = new ReportConfig("", "");
      string competitionPath = (Controller.IsFileNameSet) ? Controller.FilePath : System.IO.Path.Combine(Controller.DirectoryPath, Controller.DefaultFileName);
      // The print preferences are copied into the model here, so changes made later in the
      // preferences dialog affect only later reports.
      ParticipantsReportSetupModel model = new ParticipantsReportSetupModel(Controller.Competition, competitionPath, reportConfig) { ShowDoB = Controller.Preferences.PrintDoB, IndividualDistances = Controller.Preferences.PrintIndividual };

      model.Save();
    }

    /// <summary>
    /// A null value hides the column just as false does. Collapsed removes the column from the
    /// layout. fieldName must name a field in the grid's default layout.
    /// </summary>
    private void SetDistanceVisibility(XamDataGrid grid, string fieldName, bool? visible)
    {
      if (visible == true)
      {
        grid.DefaultFieldLayout.Fields[fieldName].Visibility = Visibility.Visible;
      }
      else
      {
        grid.DefaultFieldLayout.Fields[fieldName].Visibility = Visibility.Collapsed;
      }
    }


    #region Accessor Methods

    /// <summary>
    /// The dialog is owned by this window, so it is modal over it. A true result means the edit was
    /// confirmed.
    /// </summary>
    public bool? EditParticipant(Participant p, Participants participants)
    {
      NewSkater dlg = new NewSkater(p, participants, Controller.Countries);
      dlg.Owner = this;
      return dlg.ShowDialog();
    }

    /// <summary>
    /// The new participant is created by the competition but is added to the Men or Ladies list
    /// only when the dialog is confirmed. Cancelling discards it.
    /// </summary>
    private void NewParticipant(bool male)
    {
      Competition competition = Controller.Competition;
      Participant participant = competition.CreateNewParticipant(male);
      // The target list is passed to the dialog while the new participant is not yet in it.
      bool? result = EditParticipant(participant, (male ? competition.Men : competition.Ladies));

      if (result == true)
      {
        if (male)
        {
          competition.Men.Add(participant);
        }
        else
        {
          competition.Ladies.Add(participant);
        }
      }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Focus goes to the competition name before the controller starts up.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      CompName.Focus();
      Controller.Startup();
    }

    /// <summary>
    /// If the user cancels the save prompt, closing is cancelled and nothing is stored.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e)
    {
      if (QueryAndSave())
      {
        Controller.Shutdown();

        // Geometry is stored only in the normal state, so maximized or minimized bounds never
        // become the next start position.
        if (WindowState == WindowState.Normal)
        {
          StartDimensionsSet(this.Left, this.Top, this.ActualWidth, this.ActualHeight);
        }

        // When the expander is collapsed the column width is Auto, so that width is not stored and
        // the last expanded width is kept.
        if (this.SkatersExpander.IsExpanded)
        {
          Properties.Settings.Default.SkaterListWidth = this.LayoutGrid.ColumnDefinitions[0].ActualWidth;
          Properties.Settings.Default.Save();
        }
      }
      else
      {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Auto lets the collapsed expander shrink the column to its header. Window_Closing skips
    /// storing the width in this state.
    /// </summary>
    private void SkatersExpander_Collapsed(object sender, RoutedEventArgs e)
    {
      this.LayoutGrid.ColumnDefinitions[0].Width = GridLength.Auto;
    }

    private void skatersGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      AddParticipants();
    }

    /// <summary>
    /// Marking Enter as handled keeps the grid from also acting on it.
    /// </summary>
    private void skatersGrid_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Return)
      {
        e.Handled = true;
        AddParticipants();
        return;
      }
    }

    private void ladiesGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      EditParticipants(ladiesGrid);
    }

    /// <summary>
    /// Delete removes the selected ladies and Enter edits them. Other keys go to the grid.
    /// </summary>
    private void ladiesGrid_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Delete)
      {
        e.Handled = true;
        RemoveParticipants(ladiesGrid);
      }
      else if (e.Key == Key.Return)
      {
        e.Handled = true;
        EditParticipants(ladiesGrid);
      }
    }

    private void mensGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      EditParticipants(mensGrid);
    }

    /// <summary>
    /// Same key mapping as the ladies' grid, applied to the men's grid.
    /// </summary>
    private void mensGrid_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Delete)
      {
        e.Handled = true;
        RemoveParticipants(mensGrid);
      }
      else if (e.Key == Key.Return)
      {
        e.Handled = true;
        EditParticipants(mensGrid);
      }
    }

    /// <summary>
    /// Each ladies' distance checkbox shows or hides the column of the same distance in the ladies'
    /// grid.
    /// </summary>
    private void L500m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m500", true);
    }

    private void L500m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m500", false);
    }

    private void L1000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m1000", true);
    }

    private void L1000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m1000", false);
    }

    private void L1500m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m1500", true);
    }

    private void L1500m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m1500", false);
    }

    private void L3000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m3000", true);
    }

    private void L3000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m3000", false);
    }

    private void L5000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m5000", true);
    }

    private void L5000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m5000", false);
    }

    private void L10000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m10000", true);
    }

    private void L10000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(ladiesGrid, "m10000", false);
    }

    /// <summary>
    /// Each men's distance checkbox shows or hides the matching column in the men's grid.
    /// </summary>
    private void M500m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m500", true);
    }

    private void M500m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m500", false);
    }

    private void M1000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m1000", true);
    }

    private void M1000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m1000", false);
    }

    private void M1500m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m1500", true);
    }

    private void M1500m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m1500", false);
    }

    private void M3000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m3000", true);
    }

    private void M3000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m3000", false);
    }

    private void M5000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m5000", true);
    }

    private void M5000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m5000", false);
    }

    private void M10000m_Checked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m10000", true);
    }

    private void M10000m_Unchecked(object sender, RoutedEventArgs e)
    {
      SetDistanceVisibility(mensGrid, "m10000", false);
    }

    /// <summary>
    /// The false and true arguments choose the ladies' or men's list.
    /// </summary>
    private void LadiesNew_Click(object sender, RoutedEventArgs e)
    {
      NewParticipant(false);
    }

    private void MenNew_Click(object sender, RoutedEventArgs e)
    {
      NewParticipant(true);
    }

    /// <summary>
    /// Edits the controller's preferences object, which GenerateReport reads for its print options.
    /// </summary>
    private void menuFile_preferences_Click(object sender, RoutedEventArgs e)
    {
      PreferencesEditor dlg = new PreferencesEditor(Controller.Preferences);
      dlg.Owner = this;
      dlg.ShowDialog();
    }

    private void menuFile_exit_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// The commands are always enabled. Save and New rely on their own prompts and dialogs to cope
    /// with state.
    /// </summary>
    private void Save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      Save();
    }

    private void SaveAs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void SaveAs_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      SaveAs();
    }

    private void Open_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void Open_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      Open();
    }

    private void New_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    private void New_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      New();
    }

    private void Print_CanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
    }

    /// <summary>
    /// Print produces the participants report.
    /// </summary>
    private void Print_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      GenerateReport();
    }

    /// <summary>
    /// Get the stored values for main window dimensions.
    /// </summary>
    private static WindowDimensions StartDimensionsGet()
    {
      // A changed screen area discards the cached dimensions, so the window falls back to its
      // default placement. A stored width of 0 means no dimensions were ever saved.
      if (WindowDimensions.ScreenAreaChanged())
      {
        StartDimensions = null;
      }
      else if (StartDimensions == null && Properties.Settings.Default.MainWindowWidth != 0)
      {
        StartDimensions = new WindowDimensions(
          Properties.Settings.Default.MainWindowLeft,
          Properties.Settings.Default.MainWindowTop,
          Properties.Settings.Default.MainWindowWidth,
          Properties.Settings.Default.MainWindowHeight);
      }

      return StartDimensions;
    }

    /// <summary>
    /// Set the main window dimensions:
    ///   - save to application settings
    /// </summary>
    private static void StartDimensionsSet(double left, double top, double width, double height)
    {
      // Settings are written only when the bounds differ from the cached ones, so closing without
      // moving or resizing does not save again. The cached object is updated in place so the next
      // comparison uses the new values.
      if (StartDimensions == null || StartDimensions.Left != left || StartDimensions.Top != top || StartDimensions.Width != width || StartDimensions.Height != height)
      {
        if (StartDimensions == null)
        {
          StartDimensions = new WindowDimensions(left, top, width, height);
        }
        else
        {
          StartDimensions.Left = left;
          StartDimensions.Top = top;
          StartDimensions.Width = width;
          StartDimensions.Height = height;
        }

        Properties.Settings.Default.MainWindowLeft = left;
        Properties.Settings.Default.MainWindowTop = top;
        Properties.Settings.Default.MainWindowWidth = width;
        Properties.Settings.Default.MainWindowHeight = height;
        Properties.Settings.Default.Save();
      }
    }

    #endregion

  }
}
