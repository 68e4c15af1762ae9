/*
 * A WPF dialog that creates a production target, or updates the one selected in the target list.
 * The constructor calls Refresh, which fills the case and period combo boxes and copies the
 * selected target into the fields. After loading, changing the tag, case or period searches the
 * control's target collection and refills the fields from a match. Two flags stop one handler from
 * searching again while another handler sets a combo box from code. Every field change runs
 * Validate, which enables OK only when tag, case and description are filled; OK checks both
 * numbers, then CreateTarget writes the target and refreshes the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using PimsADA.Properties;

namespace Belnelia.SupplyChain.PIMS.Ada
{
  /// <summary>
  /// Interaction logic for TargetCreateDlg.xaml
  /// </summary>
  public partial class TargetCreateDlg : Window
  {
    /// <summary>
    /// The target whose values the fields show. Refresh and the match handlers replace it, and a
    /// failed search sets it to null; CreateTarget uses it to decide between update and create.
    /// </summary>
    private ProductionTarget selectedTarget;

    internal ProductionTargetCollection TargetCollection { get; set; }

    internal TargetCaseCollection CaseCollection { get; set; }

    /// <summary>
    /// True while the constructor runs, so change events raised while the controls are filled only
    /// run Validate and start no match search.
    /// </summary>
    private bool isLoading = true;

    /// <summary>
    /// While true, MatchPopulateTagCaseId returns false without searching.
    /// </summary>
    private bool caseIdChangeHandled; // keep track of caseId change event handling
    private bool periodIdChangeHandled; // keep track of periodId change event handling

    public TargetCreateDlg()
    {
      this.InitializeComponent();

      Refresh();

      this.Title = PimsADA.Properties.Resources.Target;
      this.TgtTag.Focus();

      // With no selection in the list the user picks a case; when a target was selected its case
      // is locked.
      if (selectedTarget == null)
      {
        // New Target
        CaseId.IsEnabled = true;
      }
      else
      {
        // Update
        CaseId.IsEnabled = false;
      }

      // Set after Refresh, so OK starts disabled even if change events raised during loading
      // enabled it; the next field edit re-runs Validate.
      OkButton.IsEnabled = false;

      // From here on, changes to tag, case or period start match searches.
      isLoading = false;
    }

    public void Refresh()
    {
      // Any exception skips the remaining steps silently, leaving the fields as far as they were
      // filled.
      try
      {
        RefreshCaseCtrl();
        RefreshPeriodCtrl();

        // Get selected target from the list
        TargetControl control = App.PimsADA.ProductTargetControl;
        selectedTarget = control.TargetListView.SelectedItem as ProductionTarget;

        // The placeholder comment is written first, so a selected target's own comment replaces
        // it.
        Comment.Text = DefaultComment;

        if (selectedTarget != null)
        {
          FillUIFieldsFromSelectedTarget();
        }
      }
      catch
      {
        // do nothing
      }
    }

    /// <summary>
    /// Only the five text fields are copied; callers set the case and period combo boxes
    /// themselves.
    /// </summary>
    private void FillUIFieldsFromSelectedTarget()
    {
      TgtTag.Text = selectedTarget.Tag;
      Description.Text = selectedTarget.Description;
      Comment.Text = selectedTarget.Comment;
      Value.Text = selectedTarget.Value.ToString();
      Marginal.Text = selectedTarget.Margin.ToString();
    }

    private void CreateTarget()
    {
      TargetControl control = App.PimsADA.ProductTargetControl;

      bool newTarget = true;

      ProductionTarget target = null;
      string tag = TgtTag.Text.Trim();

      // The selected target is updated only while tag, case and period all still equal its own.
      // Example: selected tag "A" in case 1; the user changes the tag to "B", so a new target "B"
      // is built and "A" stays unchanged.
      if(selectedTarget != null && tag == selectedTarget.Tag 
        && CaseId.Text == selectedTarget.CaseId && PeriodTag.Text == selectedTarget.PeriodTag)
      {
        // The object from the collection is edited in place, so it is not added again below.
        target = control.TargetCollection.Find(selectedTarget.Tag, selectedTarget.CaseId, selectedTarget.PeriodTag);
        newTarget = false;
      }
      else
      {
        // Create a new Target
        target = new ProductionTarget();
        target.Tag = tag;
        target.CaseId = CaseId.SelectedItem.ToString();

        if (PimsSolution.Current.IsMultiPeriodModel)
        {
          target.PeriodTag = PeriodTag.SelectedItem.ToString();
          target.PeriodId = PimsSolution.Current.GetPeriodId(target.PeriodTag);
        }
        else
        {
          // Single-period targets get period "." and id "0", matching the single entry
          // RefreshPeriodCtrl shows.
          target.PeriodTag = ".";
          target.PeriodId = "0";
        }
      }

      // The Type combo holds ComboBoxItem entries; the item's content string is stored.
      target.Type = ((ComboBoxItem)Type.SelectedItem).Content.ToString();

      // Without a selected target the app default is used; otherwise the selected target's OrgType
      // carries over, even to a newly built target.
      target.OrgType = selectedTarget == null ? App.PimsADA.DefaultOrgDataType : selectedTarget.OrgType;
      target.Description = Description.Text.Trim();
      target.Comment = Comment.Text.Trim();

      double newValue;
      // OkButton_Click has already checked both numbers; any text that still fails to parse is
      // stored as 0.0.
      target.Value = double.TryParse(Value.Text, out newValue) ? newValue : 0.0;
      target.Margin = double.TryParse(Marginal.Text, out newValue) ? newValue : 0.0;

      if (newTarget)
      {
        // add the new target
        App.PimsADA.AddSelectedKpi(target);
      }

      // refresh the list view
      control.Refresh();
    }

    #region controls

    /// <summary>
    /// Case ids are converted to strings before sorting, so the order is textual: "10" sorts before
    /// "2".
    /// </summary>
    private void RefreshCaseCtrl()
    {
      // WPF rejects setting ItemsSource while Items still holds entries, so the list is emptied
      // first.
      CaseId.Items.Clear();

      List<PimsCase> caseList = PimsSolution.Current.Cases;
      var cases = new List<string>(caseList.Count);

      foreach (PimsCase pimsCase in caseList)
      {
        cases.Add(pimsCase.CaseId.ToString());
      }

      cases.Sort();
      CaseId.ItemsSource = cases;

      try
      {
        ProductionTarget target = App.PimsADA.ProductTargetControl.TargetListView.SelectedItem as ProductionTarget;

        if (target != null)
          CaseId.SelectedItem = target.CaseId;
        else
          CaseId.SelectedIndex = 0;

      }
      catch { }
    }

    private void RefreshPeriodCtrl()
    {
      // Read before the list is cleared, so the selected target's period can be reselected
      // afterwards.
      ProductionTarget target = App.PimsADA.ProductTargetControl.TargetListView.SelectedItem as ProductionTarget;

      PeriodTag.Items.Clear();

      this.PeriodTag.IsEnabled = PimsSolution.Current.IsMultiPeriodModel;
      // A single-period model gets a disabled box holding just one entry.
      if (this.PeriodTag.IsEnabled == false)
      {
        this.PeriodText.IsEnabled = false;
        // A new single-period target gets the "." period, as CreateTarget sets it.
        PeriodTag.ItemsSource = new string[] { target != null ? target.PeriodTag : "." };
        PeriodTag.SelectedIndex = 0;
        return;
      }

      string[] periodList = PimsSolution.Current.GetPeriodList();
      List<string> periods = new List<string>();

      for (int i = 0; i < periodList.Length; i++)
      {
        // Only the text before the first '-' is kept; an entry without '-' is kept whole.
        string period = periodList[i].Split(new char[] { '-' })[0];
        periods.Add(period);
      }

      PeriodTag.ItemsSource = periods;

      try
      {
        if (target != null)
          PeriodTag.SelectedItem = target.PeriodTag;
        else
          PeriodTag.SelectedIndex = 0;
      }
      catch
      {
         // do nothing
      }
    }

    #endregion

    #region events

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {

      // Empty fields become "0.0" so they pass the parse below and are stored as zero.
      if (string.IsNullOrEmpty(Value.Text))
        Value.Text = "0.0";
      if (string.IsNullOrEmpty(Marginal.Text))
        Marginal.Text = "0.0";

      double newValue;
      // The parsed number is discarded here; CreateTarget parses the text again.
      if (!double.TryParse(Value.Text, out newValue))
      {
        MessageBox.Show(Value.Text + " " + PimsADA.Properties.Resources.NumberNotValid, PimsADA.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        Value.SelectAll();
        Value.Focus();
        return;
      }
      if (!double.TryParse(Marginal.Text, out newValue))
      {
        MessageBox.Show(Marginal.Text + " " + PimsADA.Properties.Resources.NumberNotValid, PimsADA.Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        Marginal.SelectAll();
        Marginal.Focus();
        return;
      }

      CreateTarget();
      Close();
    }

    // MatchPopulate when TgtTag changes
    private bool MatchPopulateTag()
    {
      bool found = false;
      try
      {
        List<ProductionTarget> selTargetList;
        TargetControl control = App.PimsADA.ProductTargetControl;
        // Searching by tag alone returns targets of any case and period. The loop keeps the one
        // with the highest numeric case id: for cases "3", "12" and "7" it picks "12", and on
        // equal ids the first one found wins. A case id that isn't a number throws, and the catch
        // clears selectedTarget.
        selTargetList = control.TargetCollection?.Find(TgtTag.Text.Trim());

        if ((selTargetList != null) && (selTargetList.Count >= 1))
        {
          // Starting at -1 lets the first target with a non-negative case id win.
          int caseId = -1;
          foreach (ProductionTarget t in selTargetList)
          {
            if (Convert.ToInt32(t.CaseId) > caseId)
            {
              caseId = Convert.ToInt32(t.CaseId);
              selectedTarget = t;
            }
          }
          // populate the new period & case
          FillUIFieldsFromSelectedTarget();
          // Suppresses MatchPopulateTagCasePeriodId while the period is set from code, as below for
          // the case. Without it, the period handler would search with the old case, clear the
          // fields and drop the match.
          periodIdChangeHandled = true;
          if (!(PimsSolution.Current.IsMultiPeriodModel))
          {
            // In a single-period model the period box is refilled with the period tags used by the
            // targets, so the match's period can be selected.
            this.PeriodTag.ItemsSource = GetTargetPeriodList();
          }
          PeriodTag.SelectedValue = selectedTarget.PeriodTag;
          periodIdChangeHandled = false;
          caseIdChangeHandled = true;
          CaseId.SelectedValue = selectedTarget.CaseId;
          caseIdChangeHandled = false;
          found = true;
        }
        else
          selectedTarget = null;
      }
      catch (Exception)
      {
        selectedTarget = null;
      }
      return found;
    }

    private System.Collections.IEnumerable GetTargetPeriodList()
    {
      // Returns each distinct period tag once, in the order first met in the collection.
      TargetControl control = App.PimsADA.ProductTargetControl;
      List<string> periods = new List<string>();
      foreach (ProductionTarget target in control.TargetCollection)
      {
        if (!periods.Contains(target.PeriodTag))
          periods.Add(target.PeriodTag);
      }
      return periods;
    }

    /// <summary>
    /// The tag search runs only after loading, but Validate always runs.
    /// </summary>
    private void TgtTag_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (!isLoading)
      {
        MatchPopulateTag();
      }
      Validate();
    }

    // Clear Description, Comment, Value & Margin
    private void ClearDetails()
    {
      // The chained assignments clear two fields per line.
      Value.Text = Marginal.Text = "";
      Comment.Text = Description.Text = "";
    }

    // MatchPopulate when CaseId changes
    private bool MatchPopulateTagCaseId()
    {
      bool found = false;
      if (caseIdChangeHandled == false)
      {
        try
        {
          List<ProductionTarget> selTargetList;
          TargetControl control = App.PimsADA.ProductTargetControl;

          // Only the first target matching tag and case is used. With no case selected,
          // SelectedValue is null, ToString throws, and the catch clears selectedTarget while
          // leaving the fields as they were.
          selTargetList = control.TargetCollection?.Find(TgtTag.Text.Trim(), CaseId.SelectedValue.ToString());
          if ((selTargetList != null) && (selTargetList.Count >= 1))
          {
            selectedTarget = selTargetList[0];
            // populate Desc,Type,Value,.. for the selected tag
            FillUIFieldsFromSelectedTarget();
            if (!(PimsSolution.Current.IsMultiPeriodModel))
            {
              this.PeriodTag.ItemsSource = GetTargetPeriodList();
            }
            // Unlike in MatchPopulateTag, the period handler is not suppressed here, so if the
            // period changes it runs its own search with the current case and the new period.
            PeriodTag.SelectedValue = selectedTarget.PeriodTag;
            CaseId.SelectedValue = selectedTarget.CaseId;
            found = true;
          }
          else
          {
            // clear Description, Comment, Value & Margin
            ClearDetails();
            selectedTarget = null;
          }
        }
        catch (Exception)
        {
          selectedTarget = null;
        }
      }
      return found;
    }

    private bool MatchPopulateTagCasePeriodId()
    {
      bool found = false;
      if (periodIdChangeHandled == false)
      {
        try
        {
          ProductionTarget target;
          TargetControl control = App.PimsADA.ProductTargetControl;

          // Tag, case and period together select a single target rather than a list.
          target = control.TargetCollection?.Find(TgtTag.Text.Trim(), CaseId.SelectedValue.ToString(), PeriodTag.SelectedValue.ToString());
          if (target != null)
          {
            selectedTarget = target;
            // populate Desc,Type,Value,.. for the selected tag
            FillUIFieldsFromSelectedTarget();
            if (!(PimsSolution.Current.IsMultiPeriodModel))
            {
              this.PeriodTag.ItemsSource = GetTargetPeriodList();
            }
            PeriodTag.SelectedValue = selectedTarget.PeriodTag;
            CaseId.SelectedValue = selectedTarget.CaseId;
            found = true;
          }
          else
          {
            // clear Description, Comment, Value & Margin
            ClearDetails();
            // With no exact match, the details are cleared and OK will create a new target.
            selectedTarget = null;
          }
        }
        catch (Exception)
        {
          selectedTarget = null;
        }
      }
      return found;
    }

    /// <summary>
    /// Suppressed by caseIdChangeHandled when MatchPopulateTag sets the case from code.
    /// </summary>
    private void CaseId_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!isLoading)
      {
        MatchPopulateTagCaseId();
      }
      Validate();
    }

    private void PeriodTag_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (!isLoading)
      {
        MatchPopulateTagCasePeriodId();
      }
      Validate();
    }

    private void Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      Validate();
    }

    private void Description_TextChanged(object sender, TextChangedEventArgs e)
    {
      Validate();
    }

    private void Value_TextChanged(object sender, TextChangedEventArgs e)
    {
      Validate();
    }

    private void Marginal_TextChanged(object sender, TextChangedEventArgs e)
    {
      Validate();
    }

    private void Comment_TextChanged(object sender, TextChangedEventArgs e)
    {
      Validate();
    }

    /// <summary>
    /// Only tag, case and description are checked here; the numbers are checked when OK is clicked.
    /// Any exception leaves isValid false and the button as it was.
    /// </summary>
    private bool Validate()
    {

      bool isValid = false;
      try
      {
        string tag = TgtTag.Text.Trim();
        isValid = !string.IsNullOrEmpty(tag);

        isValid &= CaseId.SelectedItem != null;

        string str = Description.Text.Trim();
        isValid &= !string.IsNullOrEmpty(str);
        if (isValid)
        {
          isValid &= (tag.Length > 0);
        }
        EnableOkButton(isValid);
      }
      catch
      {
        // do nothing
      }

      return isValid;
    }

    private void EnableOkButton(bool bEnable)
    {
      // Change events can fire during InitializeComponent before the button field is connected, so
      // a null button is skipped.
      if (OkButton == null)
        return;
      OkButton.IsEnabled = bEnable;
    }

    private void HelpButton_Click(object sender, RoutedEventArgs e)
    {
      App.PimsADA.Help("HIDD_Target");
    }

    /// <summary>
    /// Placeholder text that Refresh puts in Comment; if the user keeps it, CreateTarget stores it
    /// as the comment.
    /// </summary>
    public static string DefaultComment
    {
      get { return PimsADA.Properties.Resources.AddCommentsHere; }
    }
    #endregion
  }
}
