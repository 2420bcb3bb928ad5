/*
 * Reads a .dbf table into a DataTable in one pass. Open holds the file stream. ToDataTable parses
 * the 32-byte header, then one 32-byte descriptor per field to build typed columns, then each
 * fixed-length record into a row. Close releases the stream. ToDataTable needs Open first and may
 * be called again, because it rewinds the stream.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace ZuneFramework.Forms
{
    /// <summary>
    /// Reads a dBase III table (.dbf), such as the attribute table beside a shapefile. Every
    /// record is read, deleted ones too, so row i is record i + 1 as the shapefile counts them.
    /// </summary>
    public class DbfFile
    {
        private FileStream stream;

        public void Open(string path, FileMode mode)
        {
            stream = new FileStream(path, mode, FileAccess.Read);
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }

        /// <summary>
        /// Character fields become strings, N and F numbers doubles, D dates DateTime and L
        /// logicals bool; an empty value is DBNull.
        /// </summary>
        public DataTable ToDataTable()
        {
            // The reader is never disposed, so the stream stays open until Close.
            var reader = new BinaryReader(stream, Encoding.Default);
            stream.Position = 0;
            byte[] header = reader.ReadBytes(32);
            if (header.Length < 32) throw new InvalidDataException("dbf header too short");
            // The header holds the record count at byte 4, the header length at byte 8 and the
            // record length at byte 10. BitConverter reads them in the machine's byte order.
            int recordCount = BitConverter.ToInt32(header, 4);
            int headerLength = BitConverter.ToInt16(header, 8);
            int recordLength = BitConverter.ToInt16(header, 10);

            var table = new DataTable(Path.GetFileNameWithoutExtension(stream.Name));
            // The header is 32 bytes, then 32 bytes per field, then one terminator byte. A header
            // length of 129 therefore gives (129 - 33) / 32 = 3 fields.
            var types = new char[(headerLength - 33) / 32];
            var lengths = new int[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                byte[] field = reader.ReadBytes(32);
                string name = Encoding.ASCII.GetString(field, 0, 11).TrimEnd('\0', ' ');
                types[i] = (char)field[11];
                // Byte 16 holds the field width as a single byte, so a width is between 0 and 255.
                lengths[i] = field[16];
                Type type = types[i] == 'N' || types[i] == 'F' ? typeof(double) : types[i] == 'D' ? typeof(DateTime) : types[i] == 'L' ? typeof(bool) : typeof(string);
                table.Columns.Add(name, type);
            }

            // Records start exactly at headerLength, past the terminator, whatever the descriptor
            // loop consumed.
            stream.Position = headerLength;
            for (int r = 0; r < recordCount; r++)
            {
                byte[] record = reader.ReadBytes(recordLength);
                if (record.Length < recordLength) throw new InvalidDataException("dbf record too short");
                DataRow row = table.NewRow();
                // Offset starts at 1 to step over each record's deletion flag byte, which is never
                // read.
                int offset = 1;
                for (int i = 0; i < types.Length; i++)
                {
                    // Values are fixed-width and space-padded, so trimming recovers them. For
                    // example, a width-6 N field "  12.5" becomes 12.5.
                    string text = Encoding.Default.GetString(record, offset, lengths[i]).Trim();
                    offset += lengths[i];
                    // A blank value or "?" becomes DBNull before any parsing. A number or date
                    // that does not parse throws FormatException and stops the whole read.
                    if (text.Length == 0 || text == "?")
                        row[i] = DBNull.Value;
                    else if (types[i] == 'N' || types[i] == 'F')
                        row[i] = double.Parse(text, CultureInfo.InvariantCulture);
                    else if (types[i] == 'D')
                        row[i] = DateTime.ParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture);
                    else if (types[i] == 'L')
                        row[i] = "YyTt".IndexOf(text[0]) >= 0;
                    else
                        row[i] = text;
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
