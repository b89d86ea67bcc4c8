/*
 * Tests FormUpgrade's OK checks. Each InlineData row gives exactly one message box starting with
 * the expected text, and the dialog stays open with its input. Cancel closes without any box. The
 * last test uses ControlCell on the AxCell grid and checks that a formula set by a cell address
 * lands at its column and row in the saved format.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Daltedor.Report.Client.Upgrade;
using Xunit;

namespace Framework.Tests
{
    public class ReportUpgradeTests
    {
        [Theory]
        [InlineData("", "T1", "Task", "必须填写升级文件名称")]
        [InlineData("old.mdb", "  ", "Task", "必须填写新建任务编码")]
        [InlineData("old.mdb", "1T", "Task", "任务编码只能含有字母和数字并且必须以字母开头")]
        [InlineData("old.mdb", "T-1", "Task", "任务编码只能含有字母和数字并且必须以字母开头")]
        [InlineData("old.mdb", "_T1", "", "必须填写新建任务名称")]
        [InlineData("/no/such/old.mdb", "T_1", "Task", "访问升级文件失败，原因：")]
        public void OkShowsTheMessageOfTheFirstFaultAndKeepsTheDialogWithItsInput(string file, string code, string name, string message)
        {
            var dialog = new FormUpgrade();
            dialog.Show();
            Private.Field<TextBox>(dialog, "txtFile").Text = file;
            Private.Field<TextBox>(dialog, "txtCode").Text = code;
            Private.Field<TextBox>(dialog, "txtName").Text = name;

            // Closing with OK runs the checks during the close. MessageBoxes answers the message
            // that results.
            var texts = MessageBoxes.Answer(() => { dialog.DialogResult = DialogResult.OK; dialog.Close(); });

            Assert.Single(texts);
            Assert.StartsWith(message, texts[0]);
            Assert.False(dialog.IsDisposed);
            // A failed check leaves the typed input in place.
            Assert.Equal(code, Private.Field<TextBox>(dialog, "txtCode").Text);
            dialog.DialogResult = DialogResult.Cancel;
            dialog.Close();
        }

        [Fact]
        public void CancelClosesWithoutChecks()
        {
            var dialog = new FormUpgrade();
            dialog.Show();

            var texts = MessageBoxes.Answer(() => { dialog.DialogResult = DialogResult.Cancel; dialog.Close(); });

            Assert.Empty(texts);
            Assert.True(dialog.IsDisposed);
        }

        [Fact]
        public void FormulasSetByAddressLandOnTheirColumnAndRowInTheSavedFormat()
        {
            var cell = new ControlCell();
            // The three bytes appear as the sheet's content length 3 in the saved format.
            cell.InitializeControl(new byte[] { 1, 2, 3 });
            SortedList insides = CollectionsUtil.CreateCaseInsensitiveSortedList();
            // AB is column 26+2=28, so "AB12" is stored at 28,12.
            insides.Add("AB12", "SUM(A1:A2)");
            // " c3 " is trimmed and read regardless of case, giving column 3, row 3. "Z" has no
            // row digits, giving 26,0.
            insides.Add(" c3 ", "B1*2");
            insides.Add("Z", "no row");
            cell.SetInsideFormula(insides);

            // SelectCellFormat returns the saved buffer as Base64.
            string format = Encoding.UTF8.GetString(Convert.FromBase64String(cell.SelectCellFormat()));

            // The lines come out sorted by key as text, so "26,0", then "28,12", then "3,3".
            Assert.Equal("[远航报表] 3\n26,0=no row\n28,12=SUM(A1:A2)\n3,3=B1*2\n", format.Replace(Environment.NewLine, "\n"));
        }
    }
}
