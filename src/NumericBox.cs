using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Belnelia.SupplyChain.PIMS.Ada
{
    /// <summary>
    /// A TextBox that takes only typed or pasted input that keeps its text a number, or the start
    /// of one such as "-" or "1e".
    /// </summary>
    public class NumericBox : TextBox
    {
        public NumericBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = !KeepsNumber(e.Text);
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string text = e.DataObject.GetData(typeof(string)) as string;
            if (text == null || !KeepsNumber(text))
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// The text with the input in place of the selection, completed by a digit, must parse as
        /// TargetCreateDlg parses it.
        /// </summary>
        private bool KeepsNumber(string input)
        {
            string text = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, input);
            double value;
            return double.TryParse(text + "0", out value);
        }
    }
}
