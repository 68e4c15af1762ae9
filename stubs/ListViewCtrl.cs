// Stand-in for the list control of the maker's Belnelia.SupplyChain.PIMS.EconomicsDriver
// library: a Windows Forms ListView that raises a typed Click and prints its rows as plain text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Belnelia.SupplyChain.PIMS.EconomicsDriver
{
    public class ListViewCtrl : ListView
    {
        private string[] printInfo = new string[0];

        /// <summary>Raised when the list is clicked.</summary>
        public new event EventHandler<EventArgs> Click;

        /// <summary>
        /// This stub starts in Details view with whole-row selection and a selection that stays
        /// shown when the list loses focus, unlike a new Windows Forms ListView, which starts in
        /// LargeIcon view with FullRowSelect off and HideSelection on.
        /// </summary>
        public ListViewCtrl()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>The selection printed above the rows.</summary>
        public void SetPrintInfo(string solution, string node, string periods, string cases)
        {
            printInfo = new string[] { solution, node, periods, cases };
        }

        public void Print()
        {
            using (PrintDocument document = CreateDocument())
            {
                document.Print();
            }
        }

        public void PrintPreview()
        {
            using (PrintDocument document = CreateDocument())
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = document;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The print info, the column headers and each row, a line each, tab separated.
        /// </summary>
        private PrintDocument CreateDocument()
        {
            List<string> lines = new List<string>(printInfo);
            List<string> cells = new List<string>();
            foreach (ColumnHeader column in Columns)
            {
                cells.Add(column.Text);
            }
            lines.Add(string.Join("\t", cells));
            foreach (ListViewItem item in Items)
            {
                cells.Clear();
                foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                {
                    cells.Add(subItem.Text);
                }
                lines.Add(string.Join("\t", cells));
            }

            PrintDocument document = new PrintDocument();
            document.DocumentName = Name;
            int next = 0;
            document.BeginPrint += (sender, e) => next = 0;
            document.PrintPage += (sender, e) =>
            {
                float lineHeight = Font.GetHeight(e.Graphics);
                float y = e.MarginBounds.Top;
                while (next < lines.Count && y + lineHeight <= e.MarginBounds.Bottom)
                {
                    e.Graphics.DrawString(lines[next++], Font, Brushes.Black, e.MarginBounds.Left, y);
                    y += lineHeight;
                }
                e.HasMorePages = next < lines.Count;
            };
            return document;
        }
    }
}
