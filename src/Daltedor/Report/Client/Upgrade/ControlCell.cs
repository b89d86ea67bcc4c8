/*
 * Hosts an ActiveX cell control that fills this user control. It loads the control from Excel
 * bytes, writes formulas into cells named A1-style, and exports the control's content as Base64.
 * InitializeControl loads the workbook first. SetInsideFormula then turns each key into column and
 * row numbers through GetLocateX and GetLocateY. SelectCellFormat serializes whatever the control
 * currently holds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
namespace Daltedor.Report.Client.Upgrade {
    public class ControlCell : UserControl {
        private AxCELL50Lib.AxCell ctlCell;
        private Container components = null;
        /// <summary>
        /// Used only to pick the temporary file name in InitializeControl.
        /// </summary>
        private Random m_Random;

        public ControlCell() {
            this.InitializeComponent();

            m_Random = new Random();
        }

        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            ResourceManager resources = new ResourceManager(typeof(ControlCell));
            this.ctlCell = new AxCELL50Lib.AxCell();
            ((System.ComponentModel.ISupportInitialize)(this.ctlCell)).BeginInit();
            this.SuspendLayout();
            // 
            // ctlCell
            // 
            this.ctlCell.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlCell.Enabled = true;
            this.ctlCell.Location = new System.Drawing.Point(0, 0);
            this.ctlCell.Name = "ctlCell";
            this.ctlCell.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ctlCell.OcxState")));
            this.ctlCell.Size = new System.Drawing.Size(150, 150);
            this.ctlCell.TabIndex = 0;
            // 
            // ControlCell
            // 
            this.Controls.Add(this.ctlCell);
            this.Name = "ControlCell";
            ((System.ComponentModel.ISupportInitialize)(this.ctlCell)).EndInit();
            this.ResumeLayout(false);

        }

        public void InitializeControl(byte[] excel) {
            // The name is a random eight-digit number under the user's app data folder, and
            // File.Create overwrites any file already there.
            string strFileName = string.Format(
                                                "{0}\\{1}.xls",
                                                Application.UserAppDataPath,
                                                m_Random.Next(10000000, 99999999));
            FileStream file = File.Create(strFileName);
            try {
                file.Write(excel, 0, excel.Length);
            } finally {
                file.Close();
            }

            try {
                // Clears earlier content, so repeated calls replace the workbook instead of adding
                // to it.
                ctlCell.ResetContent();
                ctlCell.ImportExcelFile(strFileName);
                ctlCell.InputFormulaInCell = true;
                ctlCell.SetSheetLabel(0, "远航报表");
                ctlCell.ShowSheetLabel(0, 0);
                // The extra sheets are deleted only when there is more than one, starting at index
                // 1, which leaves the labeled first sheet.
                if(ctlCell.GetTotalSheets() > 1) {
                    ctlCell.DeleteSheet(1, ctlCell.GetTotalSheets() - 1);
                }
                ctlCell.DiscardUndo();
            } finally {
                // 删除临时用Excel文件
                try {
                    File.Delete(strFileName);
                } catch {
                }
            }
        }

        public void SetInsideFormula(SortedList insides) {
            // Each key is a cell reference such as "B12", and each value is a formula for sheet 0.
            // Any exception for one entry, such as a null from a non-string key, is swallowed and
            // the loop continues.
            foreach(DictionaryEntry entry in insides) {
                try {
                    ctlCell.SetFormula(GetLocateX(entry.Key as string), GetLocateY(entry.Key as string), 0, entry.Value as string);
                } catch { }
            }
        }

        public string SelectCellFormat() {
            object obj = null;
            // SaveToBuffer fills obj by reference. If it is not a byte array, ToBase64String
            // receives null and throws.
            ctlCell.SaveToBuffer(ref obj);
            return Convert.ToBase64String(obj as byte[]);
        }

        /// <summary>
        /// Reads only the letters, in base 26 with A=1. For "AB12": A gives 1, then 1*26+2 = 28.
        /// </summary>
        private int GetLocateX(string locate) {
            int retValue = 0;
            locate = locate.Trim().ToUpper();
            for(int i = 0; i < locate.Length; i++) {
                char letter = locate[i];
                if(letter >= 'A' && letter <= 'Z') {
                    retValue = retValue * 26 + LetterToInt(letter);
                }
            }
            return retValue;
        }

        /// <summary>
        /// Reads only the digits, wherever they are, so both "AB12" and "1A2" give 12.
        /// </summary>
        private int GetLocateY(string locate) {
            int retValue = 0;
            locate = locate.Trim().ToUpper();
            for(int i = 0; i < locate.Length; i++) {
                char letter = locate[i];
                if(letter >= '0' && letter <= '9') {
                    retValue = retValue * 10 + NumberToInt(letter);
                }
            }
            return retValue;
        }

        private int NumberToInt(char letter) {
            string numbers = "0123456789";
            for(int i = 0; i < 10; i++) {
                if(numbers[i] == letter) {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Maps A..Z to 1..26, so "Z" is 26 and "AA" becomes 27 in GetLocateX.
        /// </summary>
        private int LetterToInt(char letter) {
            string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            for(int i = 0; i < 26; i++) {
                if(letters[i] == letter) {
                    return i + 1;
                }
            }
            return 0;
        }
    }
}
