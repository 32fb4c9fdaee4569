// Stand-in for Microsoft Excel, the host program the viewer's spreadsheet export talks to; Excel
// cannot run here. A plain in-memory Excel: the running application with its open workbooks,
// their worksheets and the cells written to them, so that an export can be read back.
using System.Collections.Generic;
using System.Linq;

namespace ExcelHost
{
    public class ExcelApplication
    {
        static readonly object sync = new object();
        static ExcelApplication running;

        /// <summary>The running Excel, or null when none runs.</summary>
        public static ExcelApplication Running
        {
            get { lock (sync) return running; }
        }

        /// <summary>Returns the running Excel, starting one with an empty workbook if none runs.</summary>
        public static ExcelApplication GetOrStart()
        {
            lock (sync)
            {
                if (running == null)
                {
                    running = new ExcelApplication();
                    running.AddWorkbook("Book1");
                }
                return running;
            }
        }

        /// <summary>Closes the running Excel with its workbooks.</summary>
        public static void Quit()
        {
            lock (sync) running = null;
        }

        public List<Workbook> Workbooks { get; } = new List<Workbook>();

        public Workbook AddWorkbook(string name)
        {
            var workbook = new Workbook(name);
            workbook.AddWorksheet("Sheet1");
            lock (sync) Workbooks.Add(workbook);
            return workbook;
        }
    }

    public class Workbook
    {
        public Workbook(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();

        public Worksheet AddWorksheet(string name)
        {
            var worksheet = new Worksheet(name);
            lock (Worksheets) Worksheets.Add(worksheet);
            return worksheet;
        }
    }

    public class Worksheet
    {
        readonly Dictionary<(int Row, int Column), object> cells = new Dictionary<(int, int), object>();

        public Worksheet(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>A cell's value, rows and columns counted from 1; an empty cell is null.</summary>
        public object this[int row, int column]
        {
            get
            {
                lock (cells)
                {
                    object value;
                    return cells.TryGetValue((row, column), out value) ? value : null;
                }
            }
            set
            {
                lock (cells)
                {
                    if (value == null) cells.Remove((row, column)); else cells[(row, column)] = value;
                }
            }
        }

        /// <summary>The last row that holds a value, 0 for an empty sheet.</summary>
        public int UsedRows
        {
            get { lock (cells) return cells.Count == 0 ? 0 : cells.Keys.Max(x => x.Row); }
        }
    }
}
