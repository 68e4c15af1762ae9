/*
 * Lets the user change the start and end dates of the case selected in a list. The constructor
 * takes the selected TargetCase and shows its dates as text. OK parses both texts and refuses,
 * with an error box, dates that don't parse or a start after the end. Otherwise it writes the
 * dates into that same case object, refreshes the list and closes the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    /// <summary>
    /// Edits the start and end date of the case selected in the target pane's case list.
    /// </summary>
    public partial class CaseDateTimeEditDlg : Window
    {
        private readonly ListView caseListView;
        private readonly TargetCase targetCase;

        public CaseDateTimeEditDlg(ListView caseListView)
        {
            InitializeComponent();
            this.caseListView = caseListView;
            this.Title = PimsADA.Properties.Resources.Case;

            // With no case selected there is nothing to edit, and OK stays disabled.
            targetCase = caseListView.SelectedItem as TargetCase;
            // OkButton_Click uses targetCase directly, so disabling OK here keeps it from running
            // with no case.
            if (targetCase == null)
            {
                OkButton.IsEnabled = false;
                return;
            }
            CaseText.Text = targetCase.CaseId + "-" + targetCase.Description;
            StartDate.Text = targetCase.StartDate.ToString();
            EndDate.Text = targetCase.EndDate.ToString();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DateTime start;
            DateTime end;
            if (!DateTime.TryParse(StartDate.Text, out start) || !DateTime.TryParse(EndDate.Text, out end))
            {
                MessageBox.Show(PimsADA.Properties.Resources.InvalidDateTime, PimsADA.Properties.Resources.Error,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Equal dates pass; only a start later than the end is refused.
            if (start > end)
            {
                MessageBox.Show(PimsADA.Properties.Resources.TargetHasInvalidStartDateEndDate, PimsADA.Properties.Resources.Error,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            targetCase.StartDate = start;
            targetCase.EndDate = end;
            caseListView.Items.Refresh();
            DialogResult = true;
        }
    }
}
