using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Data.SqlClient;

namespace Upgrade
{
    /// <summary>
    /// BackUpUtility class.
    /// </summary>
    public class BackUpUtility
    {
        #region Varaibles

        private string tableName, xmlPath;
        private XmlTextReader xmlReader;
        private System.IO.StreamReader read;

        private int pageSize, currentPage = 1;
        private DataSet xmlData;

        private SqlDataAdapter dsCommand;

        private SqlConnection dataConn;

        #endregion Varaibles

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="table"></param>
        /// <param name="path"></param>
        public BackUpUtility(string table, string path, SqlConnection _dataConn)
            {

            dsCommand = new SqlDataAdapter();
            xmlData = new DataSet();
            dataConn = _dataConn;
            #region xml
            // The schema supplies the table and its columns. If it cannot be read, the table is
            // missing, and ReadXMLData then returns null on its first call.
            try
                {
                xmlData.ReadXmlSchema(path + ".xml");
                }
            catch
                { }
            #endregion

            //xml page unchenged because we deal with xml files saved already
            pageSize = 1000;

            tableName = table;
            xmlPath = path;
            CreateXmlReader();
            }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="table"></param>
        /// <param name="page"></param>
        /// <param name="path"></param>
        public BackUpUtility(string table, int page, string path, SqlConnection _dataConn)
            {
            dsCommand = new SqlDataAdapter();
            tableName = table;
            pageSize = page;
            xmlData = new DataSet();
            dataConn = _dataConn;
            #region xml
            try
                {
                xmlData.ReadXmlSchema(path + ".xml");
                }
            catch
                { }
            #endregion

            xmlPath = path;
            CreateXmlReader();
        }


        #region Public Methods

        /// <summary>
        /// Reads a dataset from xmlfile.
        /// </summary>
        /// <returns>DataSet.</returns>
        public DataSet GetNextXMLData()
            {

            try
                {
                return ReadXMLData();
                }
            catch
                {
                if (xmlReader != null && xmlReader.ReadState != ReadState.Closed)
                    {
                    xmlReader.Close();
                    }
               read?.Close();
               
               return null;
                
                }

            }

        /// <summary>
        /// Reads a dataset from SQL and writes that to XML file
        /// </summary>
        /// <returns></returns>
        public void ReadXml()
            {

            StreamWriter streamWriter;

            // The reader that the constructor opens on an existing file is for restoring only; it is
            // closed so that this backup can write the file.
            read?.Close();

            DataSet ds = new DataSet();
            int temp = 0;

            // Each page is appended to the same file. The header is written with the first page and
            // replaces a file left over from an earlier run.
            while (true)
                {
                try
                    {
                    ds = GetNextSQLData();
                    }
                catch
                    {
                    // A failed page still closes the root of the pages written so far, and the
                    // error goes on to the caller.
                    if (temp > 0)
                        {
                        streamWriter = new StreamWriter(xmlPath + ".xml", true);
                        streamWriter.WriteLine("</NewDataSet>");
                        streamWriter.Close();
                        }
                    throw;
                    }
                if (ds == null || ds.Tables[0].Rows.Count == 0)
                    {
                    break;
                    }

                temp++;

                //Create & Write to xml file headers
                if (temp == 1)
                    {
                    streamWriter = new System.IO.StreamWriter(xmlPath + ".xml", false);
                    streamWriter.WriteLine("<?xml version=\"1.0\" standalone=\"yes\"?>");
                    streamWriter.WriteLine("<NewDataSet>");
                    streamWriter.Close();
                    }

                //The startline is <[tableName]>
                streamWriter = new System.IO.StreamWriter(xmlPath + ".xml", true);
                // ds.GetXml wraps every page in its own NewDataSet element. Removing the wrapper
                // (and the empty self-closing form) leaves bare row elements, so all pages sit
                // under the single root written above.
                string tempLine = ds.GetXml();
                tempLine = tempLine.Replace("<NewDataSet>", "");
                tempLine = tempLine.Replace("</NewDataSet>", "");
                tempLine = tempLine.Replace("<NewDataSet />", "");
                streamWriter.Write(tempLine);
                streamWriter.Close();

                }
            // to make when there's no data to back up
            if (ds != null)
                {
                if (temp == 0)
                    {
                    ds.WriteXml(xmlPath + ".xml");

                    }
                else
                    {
                    streamWriter = new StreamWriter(xmlPath + ".xml", true);
                    streamWriter.WriteLine("</NewDataSet>");
                    streamWriter.Close();
                    }
                ds.Clear();
                ds.Dispose();
                }
            }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the dataset from SQL using  limitations.
        /// </summary>
        /// <returns>DataSet.</returns>
        private DataSet GetNextSQLData()
            {
            DataSet ds = new DataSet();

            // A failed page is not the end of the data: the error goes on to ReadXml.
            dsCommand.SelectCommand = this.CreateSelectCommand();

            dsCommand.Fill(ds, tableName);

            currentPage++;
            return ds;
            }


        /// <summary>
        /// Creates the SqlCommand to be used by the DataAdaptor.
        /// </summary>
        /// <returns>SqlCommand.</returns>
        private SqlCommand CreateSelectCommand()
            {
            SqlCommand sqlCommand = new SqlCommand();

            sqlCommand.Connection = dataConn;


            // Paging by exclusion: page N takes the top pageSize rows whose pkId is not among the
            // first (N-1)*pageSize ids, both ordered by pkId descending. With pageSize 1000, page
            // 3 skips the 2000 highest ids and returns the next 1000. Rows only come out in this
            // order if pkId is unique.
            sqlCommand.CommandText = "select top " + pageSize + " * from [" + tableName +
                "] where pkId <> all (select top " + ((currentPage - 1) * pageSize) +
                " pkId from [" + tableName + "] order by pkId desc)  order by pkId desc";
            return sqlCommand;
            }

        /// <summary>
        /// Creates the XmlReader
        /// </summary>
        private void CreateXmlReader()
            {

            if (File.Exists(xmlPath + ".xml"))
                {
                read = new StreamReader(xmlPath + ".xml", System.Text.Encoding.UTF8);

                xmlReader = new XmlTextReader(read);
                // With no resolver, external entities and DTD references in the backup file are
                // not fetched.
                xmlReader.XmlResolver = null;
                }
            }


        /// <summary>
        /// Reads a dataset from xmlfile.
        /// </summary>
        /// <returns>DataSet.</returns>
        private DataSet ReadXMLData()
            {
            try
                {
                // Rows.Clear drops the previous batch from the same DataSet, so the returned
                // object is reused and its contents are valid only until the next call.
                xmlData.Tables[tableName].Rows.Clear();
                }
            catch
                {
                if (xmlReader != null && xmlReader.ReadState != ReadState.Closed)
                    {
                        xmlReader.Close();
                    }

                read?.Close();
                    
                return null;
                }
            try
                {
                while (xmlReader.Read())
                    {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                        // Find Table Name 
                        if (xmlReader.LocalName.ToLower() == tableName.ToLower())
                            {
                            DataRow newRow = xmlData.Tables[tableName].NewRow();

                            while (xmlReader.Read())
                                {

                                // Fill the new DataRow

                                if (xmlReader.NodeType == XmlNodeType.Element)
                                    {
                                    string nodeName = xmlReader.Name;
                                    foreach (DataColumn column
                                                in xmlData.Tables[tableName].Columns)
                                        {
                                        // Element names are matched to column captions ignoring
                                        // case and surrounding blanks. Elements with no matching
                                        // column are skipped, and columns with no element keep
                                        // their defaults.
                                        if (column.Caption.Trim().ToLower() == nodeName.ToLower())
                                            {
                                            newRow[column.Caption.Trim()] = xmlReader.ReadElementString();
                                            break;
                                            }
                                        }
                                    }
                                // EndOfRow
                                if (xmlReader.NodeType == XmlNodeType.EndElement)
                                    {
                                    if (xmlReader.Name.ToLower() == tableName.ToLower())
                                        {
                                        break;
                                        }
                                    }
                                } // End While InnerLoop

                            xmlData.Tables[tableName].Rows.Add(newRow);

                            // Inside ReadXMLData, currentPage counts the rows in this batch,
                            // starting at 1. After pageSize rows ((1001-1) % 1000 == 0) it goes
                            // back to 1 and the batch is returned. The XmlTextReader stays
                            // positioned, so the next call continues where this one stopped.
                            currentPage++;

                            if ((currentPage - 1) % pageSize == 0)
                                {
                                currentPage = 1;
                                return xmlData;
                                }

                            } // eof if table

                        } // Eof if elemenet
                    } // Eof OutterLoop
                }
            catch
                {
                if (xmlReader != null && xmlReader.ReadState != ReadState.Closed)
                    {
                    xmlReader.Close();
                    }
                read?.Close();
                return null;
                }


            // A call that finds no more rows closes the reader and returns null. Any later call
            // then throws on the closed reader, and GetNextXMLData turns that into null again.
            if (xmlData.Tables[tableName].Rows.Count == 0)
                {
                if (xmlReader.ReadState != ReadState.Closed)
                    {
                        xmlReader.Close();
                    }
                read.Close();
                return null;
                }

            return xmlData;
            }

        #endregion // Eof Private methods
        }
    }
