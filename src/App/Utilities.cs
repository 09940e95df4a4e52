using System;
using System.Data;
using System.Windows.Forms;

namespace HQ.App
{
    class Utilities
    {
        public static bool IsCapsLockDown()
        {
            return Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock);
        }

        public static bool IsShiftKeyDown()
        {
            return ((Control.ModifierKeys & Keys.Shift) != 0);
        }

        public static bool IsControlKeyDown()
        {
            return ((Control.ModifierKeys & Keys.Control) != 0);
        }

        public static string[] ParseCSVLine(string line)
        {
            // If no quotes, split normally
            if (!line.Contains('"'))
                return line.Split(',');

            // Else feed each character manually
            string[] output = new string[10];
            // Start of the current field within the line; every field is cut from here up to the
            // next comma that falls outside quotes.
            int pos = 0;
            int field = 0;
            // True while inside a quoted field, so commas met there stay part of the field instead
            // of ending it.
            bool quotfirst = false;
            for (int i = 0; i < line.Length; ++i)
            {
                char c = line[i];
                if (c == ',')
                {
                    // A comma right after a quote closes the quoted field, so the flag is cleared
                    // before deciding whether this comma ends the field.
                    if (quotfirst && line[i - 1] == '"')
                        quotfirst = false;

                    if (!quotfirst)
                    {
                        // Two commas in a row give an empty string rather than a null entry.
                        if (i == pos)
                            output[field] = "";
                        else
                            output[field] = line.Substring(pos, i - pos);
                        pos = i + 1;
                        ++field;
                        // The buffer starts at ten fields and grows by ten at a time, so a line
                        // with any number of fields fits.
                        if (field >= output.Length)
                            System.Array.Resize(ref output, field + 10);
                    }
                }
                else if (c == '"')
                {
                    // Each quote toggles the state, so a doubled quote inside a field turns
                    // quoting off and then on again.
                    quotfirst = !quotfirst;
                }
            }

            // Add in what's left
            if (pos < line.Length)
                output[field++] = line.Substring(pos, line.Length - pos);

            // Chop off empty fields at the end
            if (field < output.Length)
                System.Array.Resize(ref output, field);

            // Strip off any quotes
            for (int i = 0; i < field; ++i)
            {
                string s = output[i];
                s = s.Trim();
                // Only one outer pair of quotes is removed, and only when the trimmed field both
                // starts and ends with a quote.
                if (s.Length > 0 && s[0] == '"' && s[s.Length - 1] == '"')
                    s = s.Substring(1, s.Length - 2);
                s = s.Trim(); // Always trim after removing quotes
                output[i] = s;
            }
            return output;
        }

        /// <summary>
        /// Writes one column of a row; a null column becomes an empty field so the column count
        /// stays the same.
        /// </summary>
        public static void WriteCSVField(System.IO.StreamWriter output, System.Data.DataRow inRow, string inField, bool inLastField = false)
        {
            if (inRow.IsNull(inField))
            {
                DoWriteCSVField(output, "", inLastField);
                return;
            }
            // Have to check for bool types, else we get 0 or 1
            object o = inRow[inField];
            // Boolean columns arrive as bytes, so they are converted to true or false before being
            // written.
            if (o is byte)
            {
                o = Query.ExtractBool(inRow, inField);
            }
            WriteCSVField(output, o, inLastField);
        }

        /// <summary>
        /// Picks the typed overload from the runtime type; any type not listed falls back to
        /// ToString.
        /// </summary>
        public static void WriteCSVField(System.IO.StreamWriter output, object o, bool inLastField = false)
        {
            if (o == null)
                WriteCSVField(output, "", inLastField);
            else if (o is string)
                WriteCSVField(output, (string)o, inLastField);
            else if (o is DateTime)
                WriteCSVField(output, ((DateTime)o).ToShortDateString(), inLastField);
            else if (o is bool)
                WriteCSVField(output, (bool)o, inLastField);
            else if (o is char)
                WriteCSVField(output, (char)o, inLastField);
            else
                WriteCSVField(output, o.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, bool value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, DateTime? value, bool inLastField = false)
        {
            if (!value.HasValue)
                DoWriteCSVField(output, "", inLastField);
            else
                WriteCSVField(output, value.Value, inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, DateTime value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToShortDateString(), inLastField);
        }

        public static void WriteCSVField(System.IO.StreamWriter output, DateTime value, TimeSpan valueToD, bool inLastField = false)
        {
            // Writes the date and the time of day as one field with a space between them.
            DoWriteCSVField(output, (value.ToShortDateString() + " " + valueToD.ToString()), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, decimal value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, double value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, float value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, char value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, int value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }
        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.

        public static void WriteCSVField(System.IO.StreamWriter output, long value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        //No DataRow functions for, the rest of these functions
        //work on the data extracted from a DataRow.
        public static void WriteCSVField(System.IO.StreamWriter output, Int16 value, bool inLastField = false)
        {
            DoWriteCSVField(output, value.ToString(), inLastField);
        }

        /// <summary>
        /// Quotes are turned into single quotes and a value holding a comma is wrapped in quotes,
        /// so ParseCSVLine reads it back as a single field.
        /// </summary>
        public static void WriteCSVField(System.IO.StreamWriter output, string value, bool inLastField = false)
        {
            string v = value ?? "";
            if (v.Contains('"'))
                v = v.Replace('"', '\'');
            if (v.Contains(','))
                v = String.Format("\"{0}\"",v);

            DoWriteCSVField(output, v, inLastField);
        }

        /// <summary>
        /// Writes the value with no quote replacement or wrapping, so the caller must keep commas
        /// out of it.
        /// </summary>
        public static void WriteCSVFieldRaw(System.IO.StreamWriter output, string value, bool inLastField = false)
        {
            DoWriteCSVField(output, value, inLastField);
        }

        /// <summary>
        /// Ends a record whose fields were all written with inLastField false, leaving a trailing
        /// comma on the line.
        /// </summary>
        public static void EndCSVRecord(System.IO.StreamWriter output)
        {
            output.WriteLine("");
       }

        // Write the value out without special processing
        private static void DoWriteCSVField(System.IO.StreamWriter output, string value, bool inLastField)
        {
            // The last field ends the line instead of adding a comma, so each record must set
            // inLastField on exactly one field or call EndCSVRecord.
            if (inLastField)
                output.WriteLine(value);
            else
            {
                output.Write(value);
                output.Write(',');
            }
        }
    }
}
