/*
 * Turns CSV text into a rectangular string grid in one pass over the characters: a quoted flag
 * decides how each character is read, a buffer gathers the current cell, and endRow closes each
 * line. A second pass sizes the grid to the widest row and pads the rest.
 */
using System.Collections.Generic;
using System.Text;

namespace EVLARO.Core
{
    /// <summary>
    /// Comma-separated tables. A cell in double quotes may hold commas, line breaks and doubled
    /// quotes (""), as spreadsheets export them.
    /// </summary>
    public static class CsvHelper
    {
        /// <summary>
        /// The table as a grid [row, column]. Blank lines are left out, nothing else is skipped
        /// (callers skip their header rows), and rows shorter than the longest are padded with "".
        /// </summary>
        public static string[,] Parse2(string csvText)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            bool rowHasText = false;
            // Null text reads as empty, which gives a 0 by 0 grid.
            string text = csvText ?? string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        // Inside quotes a doubled quote is one literal quote, so "a""b" gives a"b.
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            cell.Append('"');
                            i++;
                        }
                        else
                        {
                            // A single quote ends quoting, but the cell goes on: "ab"c gives abc.
                            quoted = false;
                        }
                    }
                    else
                    {
                        cell.Append(c);
                    }
                    continue;
                }
                switch (c)
                {
                    case '"':
                        quoted = true;
                        // A quoted cell counts as text, so a line holding only "" is kept.
                        rowHasText = true;
                        break;
                    case ',':
                        row.Add(cell.ToString());
                        cell.Clear();
                        rowHasText = true;
                        break;
                    // A carriage return outside quotes is dropped, so CRLF files split like LF
                    // ones; inside quotes it is kept.
                    case '\r':
                        break;
                    case '\n':
                        endRow(rows, ref row, cell, ref rowHasText);
                        break;
                    default:
                        cell.Append(c);
                        // Spaces alone do not mark the row, so a line of only whitespace is
                        // dropped as blank.
                        if (!char.IsWhiteSpace(c))
                        {
                            rowHasText = true;
                        }
                        break;
                }
            }
            // Flushes the last line when the text does not end with a newline; after a final
            // newline this row is empty and dropped.
            endRow(rows, ref row, cell, ref rowHasText);

            int columns = 0;
            foreach (List<string> r in rows)
            {
                columns = r.Count > columns ? r.Count : columns;
            }
            string[,] grid = new string[rows.Count, columns];
            for (int r = 0; r < rows.Count; r++)
            {
                for (int col = 0; col < columns; col++)
                {
                    // For "a,b\nc" the widest row has 2 cells, so grid[1,1] becomes "".
                    grid[r, col] = col < rows[r].Count ? rows[r][col] : string.Empty;
                }
            }
            return grid;
        }

        private static void endRow(List<List<string>> rows, ref List<string> row, StringBuilder cell, ref bool rowHasText)
        {
            row.Add(cell.ToString());
            cell.Clear();
            if (rowHasText)
            {
                rows.Add(row);
            }
            row = new List<string>();
            rowHasText = false;
        }
    }
}
