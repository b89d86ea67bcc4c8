/*
 * Writes timestamped log entries to the console and to daily text files, grouped into monthly
 * folders under the current working directory. The public Info and Err methods return at once
 * unless AppInfo.appClient.mode is "debug". Otherwise they pass the message and a log type to
 * WriteLogs, which picks the file from the type, appends the entry and swallows any I/O failure.
 * The Err overload that takes an exception also adds the exception's message and a stack trace
 * shortened by GetStackTrace.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Web.Script.Serialization;

namespace SYDENOR.Update.Client
{
    public class Tools
    {       
        #region 记录信息到文本 msg/type(Info,Error,debug等)

        /// <summary>
        /// 记录信息到文本
        /// </summary>
        /// <param name="msg"></param>
        public static void Info(string msg)
        {
            // Only the exact, case-sensitive value "debug" lets an entry through. Null or any
            // other mode drops it silently.
            if (AppInfo.appClient.mode == null || AppInfo.appClient.mode != "debug")
                return;

            WriteLogs(msg, "Info");
        }

        /// <summary>
        /// 记录信息到文本
        /// </summary>
        /// <param name="msg"></param>
        public static void Err(string msg)
        {
            if (AppInfo.appClient.mode == null || AppInfo.appClient.mode != "debug")
                return;

            WriteLogs(msg, "Error");
        }

        /// <summary>
        /// 记录信息到文本
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="e"></param>
        public static void Err(string msg, Exception e)
        {
            if (AppInfo.appClient.mode == null || AppInfo.appClient.mode != "debug")
                return;
                // e is dereferenced before WriteLogs's try block, so a null exception throws here
                // instead of being logged.
                WriteLogs(msg + Environment.NewLine + e.Message + Environment.NewLine + GetStackTrace(e.StackTrace), "Error");
        }

        /// <summary>
        /// 记录信息到文本
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="logType"></param>
        private static void WriteLogs(string msg, string logType)
        {
            try
            {
                //控制台打印
                Console.WriteLine(DateTime.Now.ToLongTimeString()+msg);

                // This one captured time sets both the yyyy-MM folder and the yyyyMMdd file name,
                // so the two agree even at midnight. The "时间" header line reads the clock again.
                DateTime date = DateTime.Now;

                //sub destination dir.
                string subDestDir = Directory.GetCurrentDirectory() + "/Logs/" + date.ToString("yyyy-MM") + "/";

                //save log msg to text file.
                #region 写客户端日志文件

                //check exist or create.
                if (!Directory.Exists(subDestDir))
                {
                    Directory.CreateDirectory(subDestDir);
                }

                string logDest = string.Empty;

                // Only "Info", "Error" and "Debug" get a prefixed file name. Any other type writes
                // to a file named by the date alone. Info and Err pass only "Info" or "Error".
                switch (logType)
                {
                    case "Info":
                        logDest = subDestDir + "Info_Upgrade_" + date.ToString("yyyyMMdd") + ".log";
                        break;
                    case "Error":
                        logDest = subDestDir + "Error_Upgrade_" + date.ToString("yyyyMMdd") + ".log";
                        break;
                    case "Debug":
                        logDest = subDestDir + "Debug_Upgrade_" + date.ToString("yyyyMMdd") + ".log";
                        break;
                    default:
                        logDest = subDestDir + date.ToString("yyyyMMdd") + ".log";
                        break;
                }

                //写日志到文本文件
                StringBuilder logMsg = new StringBuilder();
                logMsg.AppendLine("时间: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

                // A null or empty message still produces an entry containing the time and the
                // separator lines.
                if (!string.IsNullOrEmpty(msg)) logMsg.AppendLine("消息: " + msg);
                logMsg.AppendLine("--");

                #region 创建FileStream对象

                //write log msg to text file.
                StreamWriter sw = null;

                FileStream fs = null;
                if (!File.Exists(logDest))
                {
                    //不存在则创建
                    fs = new FileStream(logDest, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite); //创建文件流，然后在将其作为StreamWriter的构造参数传递进去，指定文件的写相关权限及共享权限
                }
                else
                {
                    //文件存在则打开
                    fs = new FileStream(logDest, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite); //打开文件流，然后在将其作为StreamWriter的构造参数传递进去，指定文件的写相关权限及共享权限
                }

                #endregion

                sw = new StreamWriter(fs, Encoding.Default);
                // Seeking to the end makes each write append after the existing entries instead of
                // overwriting the file from its start.
                sw.BaseStream.Seek(0, SeekOrigin.End);
                sw.Write(logMsg.ToString());
                sw.WriteLine("------------------------------------------------------------------------");
                // Closing the writer also closes fs, so the stream is released even though both
                // are closed in turn.
                sw.Close();
                fs.Close();
                #endregion
            }
            catch (Exception e)
            {
                // Any failure here, such as an unwritable folder, is caught and kept only in a
                // local variable, so the calling methods never see a logging error.
                string es = e.Message;
            }
        }


        ///<summary>
        ///getErrorStackTrace 返回错误堆栈信息中，关键的几行(去掉文件和行位置信息)
        ///</summary>
        ///<returns>StackTrace</returns>
        private static string GetStackTrace(string stackTrace)
        {
            //如果传入的堆栈为空，则直接返回
            if (!String.IsNullOrEmpty(stackTrace) && stackTrace.LastIndexOf("行号") > 0)
            {
                //找到倒数第2个行号
                int pos = stackTrace.IndexOf("在", stackTrace.LastIndexOf("行号"));
                // The search for "在" starts at the last "行号", which is past index 0, so pos is
                // either at least that index or -1. For example, in frames "在 A … 行号 3" then "在 B"
                // (no line info), the cut falls just before "在 B", keeping the frames up to the
                // last one that has a line number. A value of -1 keeps the whole trace.
                if (pos < 1)
                { //不是正常的Exception.StackTrace
                    return stackTrace;
                }
                //截取前面的堆栈
                return stackTrace.Substring(0, pos).Trim();
            }

            // Null traces, empty traces and traces whose only "行号" is at index 0 or absent come
            // back unchanged.
            return stackTrace;
        }

        #endregion
    }
}
