using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData.Commands
{
    /// <summary>
    /// The balance commands of a load-cell data file. The file's first line is the encrypted
    /// content: either XML with context ("LoadCell"), key (the cell id) and parameters (one command
    /// a line), or the plain command lines, where the cell id is the quoted text of the XP0361
    /// line.
    /// </summary>
    public class CellDataCommandList
    {
        public const string LoadCellContentType = "LoadCell";

        public string ContentType { get; private set; } = "";

        public string CellId { get; private set; } = "";

        public List<string> Commands { get; private set; } = new List<string>();

        /// <summary>
        /// Reads the file; throws when its content cannot be decrypted.
        /// </summary>
        public static CellDataCommandList Read(string fileName, IArmService armService)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException(PRIRONOR.Lars3.Properties.Text.ArgumentExceptionCannotBeEmpty);
            }

            string firstLine;
            using (var reader = new StreamReader(fileName))
            {
                firstLine = reader.ReadLine() ?? "";
            }

            string content = armService.Decrypt(firstLine) ?? "";
            var list = new CellDataCommandList();
            try
            {
                using (XmlReader xmlReader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(content))))
                {
                    xmlReader.Read();
                    if (xmlReader.ReadToFollowing("context"))
                    {
                        xmlReader.Read();
                        list.ContentType = xmlReader.Value;
                    }

                    if (xmlReader.ReadToFollowing("key"))
                    {
                        xmlReader.Read();
                        list.CellId = xmlReader.Value;
                    }

                    if (xmlReader.ReadToFollowing("parameters"))
                    {
                        xmlReader.Read();
                        list.Commands = SplitLines(xmlReader.Value);
                    }
                }
            }
            catch (XmlException)
            {
                list.Commands = SplitLines(content);
                string keyLine = list.Commands.Find(x => x.StartsWith("XP0361"));
                if (!string.IsNullOrEmpty(keyLine))
                {
                    int quote = keyLine.IndexOf('"');
                    list.CellId = quote < 0 ? "" : keyLine.Substring(quote).Trim('"');
                    list.ContentType = LoadCellContentType;
                }
            }

            return list;
        }

        private static List<string> SplitLines(string text)
        {
            return Regex.Split(text, "\r\n|\r|\n").Where(s => s != string.Empty).ToList();
        }
    }
}
