/*
 * Tests BackUpUtility reading an XML backup of table "items" in batches. WriteBackup writes pages
 * of rows as DataSet fragments under one NewDataSet root. The tests check that GetNextXMLData
 * returns the pages in file order, then null. A missing table or a missing file also gives null. A
 * database failure in ReadXml throws instead.
 */
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Upgrade;
using Xunit;

namespace Framework.Tests
{
    public class BackUpUtilityTests
    {
        /// <summary>Writes a backup of <paramref name="rows"/> rows of table items, page by page as ReadXml does.</summary>
        private static string WriteBackup(int rows, int pageSize)
        {
            // The returned name has no extension, while the file itself is written to that name
            // plus ".xml".
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            using (var writer = new StreamWriter(path + ".xml"))
            {
                writer.WriteLine("<?xml version=\"1.0\" standalone=\"yes\"?>");
                writer.WriteLine("<NewDataSet>");
                // Ids run downward. With rows 5 and pageSize 2, the pages are first=5 (5,4),
                // first=3 (3,2), and first=1 (1).
                for (int first = rows; first > 0; first -= pageSize)
                {
                    var ds = new DataSet();
                    DataTable table = ds.Tables.Add("items");
                    table.Columns.Add("pkId", typeof(int));
                    table.Columns.Add("name", typeof(string));
                    // The loop stops at first - pageSize or at 0, so the last page may be shorter.
                    for (int id = first; id > first - pageSize && id > 0; id--)
                        table.Rows.Add(id, "item " + id);
                    // Each page's own NewDataSet wrapper is removed, so all pages sit under the
                    // single root written around the loop.
                    writer.Write(ds.GetXml().Replace("<NewDataSet>", "").Replace("</NewDataSet>", ""));
                }
                writer.WriteLine("</NewDataSet>");
            }
            return path;
        }

        [Fact]
        public void GetNextXMLDataReadsTheBackupBatchByBatchThenNull()
        {
            // The 2 is the batch size, matching the page size of the written file.
            var backup = new BackUpUtility("items", 2, WriteBackup(5, 2), null);

            Assert.Equal(new[] { "5", "4" }, Ids(backup.GetNextXMLData()));
            Assert.Equal(new[] { "3", "2" }, Ids(backup.GetNextXMLData()));
            Assert.Equal(new[] { "1" }, Ids(backup.GetNextXMLData()));
            Assert.Null(backup.GetNextXMLData());
            // Once the end is reached, further calls keep returning null.
            Assert.Null(backup.GetNextXMLData());
        }

        [Fact]
        public void GetNextXMLDataOfATableMissingFromTheBackupIsNull()
        {
            // "other" is not in the file, and this constructor takes no batch size.
            var backup = new BackUpUtility("other", WriteBackup(3, 1000), null);

            Assert.Null(backup.GetNextXMLData());
        }

        [Fact]
        public void GetNextXMLDataOfAMissingBackupFileIsNull()
        {
            // A fresh random name, so no backup file exists.
            var backup = new BackUpUtility("items", 2, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), null);

            Assert.Null(backup.GetNextXMLData());
            Assert.Null(backup.GetNextXMLData());
        }

        [Fact]
        public void ReadXmlReportsADatabaseErrorInsteadOfEndingTheBackup()
        {
            // Nothing is expected to answer at this address, and the timeout is 2 seconds.
            var connection = new SqlConnection("Data Source=127.0.0.1,1;Initial Catalog=shop;Integrated Security=false;User ID=sa;Password=none;Connect Timeout=2");
            var backup = new BackUpUtility("items", 2, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), connection);

            // The backup file is also missing, yet the SqlException has to escape ReadXml.
            Assert.ThrowsAny<SqlException>(() => backup.ReadXml());
        }

        private static string[] Ids(DataSet data)
        {
            // Returns pkId values as strings in the order the batch holds them.
            DataRowCollection rows = data.Tables["items"].Rows;
            var ids = new string[rows.Count];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = rows[i]["pkId"].ToString();
            return ids;
        }
    }
}
