/*
 * Reads a comma-separated file into one string of records and writes a string back out as a UTF-8
 * file. Neither method throws: each returns false and puts a message in the ref string. LoadCSV
 * skips every line whose first field is "name" in any letter case and puts "$" after each line it
 * keeps.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;

namespace OMBatch.Model
{
    /// <summary>
    /// 强制数据导入、导出CSV驱动[MPX]--逗号分隔符
    /// </summary>
    public class CSVDriver
    {
        public CSVDriver()
        {
        }
        public virtual void Dispose() { }
        /// <summary>
        /// 加载CSV文件
        /// </summary>
        /// <param name="filePath">路径</param>
        /// <returns></returns>
        public Boolean LoadCSV(string filePath, ref string msg)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                using (var reader = new System.IO.StreamReader(filePath))
                {
                    reader.Peek();
                    // Peek returns -1 once the stream is used up, which ends the loop.
                    while (reader.Peek() > 0)
                    {
                        String str = reader.ReadLine();
                        String[] arr = str.Split(new char[] { ',' });
                        // Example: the lines "Name,Type", "A,1" and "B,2" give msg = "A,1$B,2$",
                        // since the header is dropped and each kept line ends with "$".
                        if (arr[0].ToLower() != "name")
                        {
                            sb.Append(str).Append("$");
                        }
                    }
                }
                msg = sb.ToString();
                sb.Clear();
                // A file with only a header, or an empty file, gives an empty string.
                if (msg == "")
                {
                    msg = "文件格式非法或无有效强制数据!";
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure while opening or reading, such as a missing or locked file, ends
                // here with this message and false.
                msg = "文件被占用或者格式非法！";
                return false;
            }
        }

        /// <summary>
        /// 保存为CSV文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="strContent">待保存内容</param>
        /// <returns></returns>
        public Boolean SaveCSV(string filePath, string strContent, ref string msg)
        {
            try
            {
                // Passing false for append overwrites any existing file. WriteLine adds a line
                // break after the content, and msg is left unchanged on success.
                using (StreamWriter writer = new StreamWriter(filePath, false, System.Text.Encoding.UTF8))
                {
                    writer.WriteLine(strContent);
                    writer.Flush();
                    writer.Close();
                }
                return true;
            }
            catch (Exception)
            {
                msg = "文件被占用或者格式非法！";
                return false;
            }
        }
    }
}
