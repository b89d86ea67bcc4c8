// Stand-in for the Cell spreadsheet grid, an ActiveX control (AxCELL50Lib.AxCell) that these machines
// can't have: a plain control with the members ControlCell calls. It keeps the sheets, their labels
// and the formulas it is given, and SaveToBuffer returns them as bytes (UTF-8 text). An imported
// Excel file becomes one sheet holding the file's bytes; it is not read.
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AxCELL50Lib
{
    public class AxCell : Control, ISupportInitialize
    {
        private class Sheet
        {
            public string Label = "";
            public byte[] Content = new byte[0];
            public SortedList Formulas = new SortedList();
        }

        private ArrayList sheets = new ArrayList();

        public AxCell()
        {
            ResetContent();
        }

        public AxHost.State OcxState { get; set; }

        public bool InputFormulaInCell { get; set; }

        public void BeginInit() { }

        public void EndInit() { }

        /// <summary>An empty workbook of one sheet.</summary>
        public void ResetContent()
        {
            sheets.Clear();
            sheets.Add(new Sheet());
        }

        public int ImportExcelFile(string file)
        {
            Sheet sheet = new Sheet();
            sheet.Content = File.ReadAllBytes(file);
            sheets.Clear();
            sheets.Add(sheet);
            return 1;
        }

        public void SetSheetLabel(int sheet, string label)
        {
            ((Sheet)sheets[sheet]).Label = label;
        }

        /// <summary>Shows the sheet labels; nothing is drawn here.</summary>
        public void ShowSheetLabel(int show, int sheet) { }

        public int GetTotalSheets()
        {
            return sheets.Count;
        }

        public void DeleteSheet(int sheet, int count)
        {
            sheets.RemoveRange(sheet, count);
        }

        /// <summary>Keeps no undo history.</summary>
        public void DiscardUndo() { }

        public void SetFormula(int col, int row, int sheet, string formula)
        {
            ((Sheet)sheets[sheet]).Formulas[col + "," + row] = formula;
        }

        /// <summary>Each sheet: its label, its content's length, then a line "col,row=formula" a formula.</summary>
        public void SaveToBuffer(ref object buffer)
        {
            StringBuilder text = new StringBuilder();
            foreach (Sheet sheet in sheets)
            {
                text.AppendLine("[" + sheet.Label + "] " + sheet.Content.Length);
                foreach (DictionaryEntry formula in sheet.Formulas)
                    text.AppendLine(formula.Key + "=" + formula.Value);
            }
            buffer = Encoding.UTF8.GetBytes(text.ToString());
        }
    }
}
