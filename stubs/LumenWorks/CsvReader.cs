// Replacement for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which no registry serves
// here: only the members this project calls, handing the parsing on to CsvHelper.
using System;
using System.IO;
using CsvHelper;

namespace LumenWorks.Framework.IO.Csv {
    public class CsvReader : IDisposable {
        private readonly CsvHelper.CsvReader reader;

        /// <summary>
        /// With hasHeaders false the first line is read as a record like the others.
        /// </summary>
        public CsvReader(TextReader reader, bool hasHeaders, char delimiter) {
            var options = new CsvReaderOptions {
                Separator = delimiter,
                HasHeader = hasHeaders
            };
            this.reader = CsvHelper.CsvReader.Create(reader, options, false);
        }

        /// <summary>
        /// The number of fields in the current record.
        /// </summary>
        public int FieldCount {
            get { return reader.FieldCount; }
        }

        public string this[int field] {
            get { return reader.GetString(field); }
        }

        public bool ReadNextRecord() {
            return reader.Read();
        }

        public void Dispose() {
            reader.Dispose();
        }
    }
}
