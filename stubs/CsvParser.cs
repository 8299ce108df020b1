// Stands in for Ideafixxxer.CsvParser (the CSV reader src/ReadCsv.cs and src/ReadCsvInFile.cs use),
// handing on to the framework's Microsoft.VisualBasic.FileIO.TextFieldParser. Quoted fields keep
// their commas, doubled quotes and line breaks; blank lines are skipped; nothing is trimmed.
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace Ideafixxxer.CsvParser
{
    public class CsvParser
    {
        public string[][] Parse(string csvData)
        {
            var rows = new List<string[]>();
            if (string.IsNullOrEmpty(csvData))
                return rows.ToArray();
            if (csvData[0] == '\uFEFF')
                csvData = csvData.Substring(1); // a UTF-8 byte order mark is not part of the first cell
            using (var parser = new TextFieldParser(new StringReader(csvData)))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                parser.HasFieldsEnclosedInQuotes = true;
                parser.TrimWhiteSpace = false;
                while (!parser.EndOfData)
                    rows.Add(parser.ReadFields());
            }
            return rows.ToArray();
        }
    }
}
