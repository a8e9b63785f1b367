// Stand-in for Microsoft Office automation (Word, Excel, PowerPoint), which FBOffice.cs drives.
// Office is a host program and is not rebuilt here: only the types and members that FBOffice.cs
// calls, and an opened document's content is the file's own text.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoFalse, msoTrue, msoCTrue }
}

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveOptions { wdDoNotSaveChanges }

    public interface _Application
    {
        bool Visible { get; set; }
        Documents Documents { get; }
        void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument);
    }

    /// <summary>
    /// Word 应用程序
    /// </summary>
    public class ApplicationClass : _Application
    {
        private Documents _Documents = new Documents();
        public bool Visible { get; set; }
        public Documents Documents { get { return _Documents; } }
        /// <summary>
        /// Quit is empty here; in Word it closes the application.
        /// </summary>
        public void Quit(ref object saveChanges, ref object originalFormat, ref object routeDocument) { }
    }

    /// <summary>
    /// 文档集合：打开的文档内容是文件的全部文本
    /// </summary>
    public class Documents
    {
        public _Document Open(ref object fileName, ref object confirmConversions, ref object readOnly,
            ref object addToRecentFiles, ref object passwordDocument, ref object passwordTemplate,
            ref object revert, ref object writePasswordDocument, ref object writePasswordTemplate,
            ref object format, ref object encoding, ref object visible, ref object openAndRepair,
            ref object documentDirection, ref object noEncodingDialog)
        {
            _Document doc = new _Document();
            // Reads the file as plain text and ignores every other argument; Word parses the
            // document's own format.
            doc.Content.Text = File.ReadAllText((string)fileName);
            return doc;
        }
    }

    public class _Document
    {
        private Range _Content = new Range();
        public Range Content { get { return _Content; } }
        public void Close(ref object saveChanges, ref object originalFormat, ref object routeDocument) { }
    }

    public class Range
    {
        public string Text = "";
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        bool UserControl { get; set; }
        bool DisplayAlerts { get; set; }
        Application Application { get; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    /// <summary>
    /// Excel 应用程序
    /// </summary>
    public class ApplicationClass : Application
    {
        private Workbooks _Workbooks = new Workbooks();
        public bool UserControl { get; set; }
        public bool DisplayAlerts { get; set; }
        public Application Application { get { return this; } }
        public Workbooks Workbooks { get { return _Workbooks; } }
        public void Quit() { }
    }

    /// <summary>
    /// 工作簿集合：打开的文件成为一个工作簿，每行一行，每个制表符分隔的字段一个单元格
    /// </summary>
    public class Workbooks
    {
        private List<Workbook> books = new List<Workbook>();

        public Workbook Open(string filename, object updateLinks, object readOnly, object format,
            object password, object writeResPassword, object ignoreReadOnlyRecommended, object origin,
            object delimiter, object editable, object notify, object converter, object addToMru,
            object local, object corruptLoad)
        {
            List<string[]> cells = new List<string[]>();
            foreach (string line in File.ReadAllLines(filename))
            {
                // Each text line becomes a row split on tabs; Excel parses the workbook format
                // instead.
                cells.Add(line.Split('\t'));
            }
            Workbook book = new Workbook();
            book.Worksheets.Add(new Worksheet(cells));
            books.Add(book);
            return book;
        }

        /// <summary>
        /// 按 1 开始的序号取工作簿
        /// </summary>
        public Workbook this[int index]
        {
            get { return books[index - 1]; }
        }

        public void Close()
        {
            books.Clear();
        }
    }

    public class Workbook
    {
        private Sheets _Worksheets = new Sheets();
        public Sheets Worksheets { get { return _Worksheets; } }
        public void Close(object saveChanges, object filename, object routeWorkbook) { }
    }

    public class Sheets
    {
        private List<Worksheet> sheets = new List<Worksheet>();
        public int Count { get { return sheets.Count; } }
        public object this[int index] { get { return sheets[index - 1]; } }
        internal void Add(Worksheet sheet) { sheets.Add(sheet); }
    }

    public class Worksheet
    {
        private List<string[]> cells;

        internal Worksheet(List<string[]> cells)
        {
            this.cells = cells;
        }

        /// <summary>
        /// 已用区域：从 A1 开始，行数为行的数量，列数为最多的字段数
        /// </summary>
        public Range UsedRange
        {
            get
            {
                int columns = 0;
                foreach (string[] row in cells)
                {
                    columns = Math.Max(columns, row.Length);
                }
                Range used = new Range();
                used.Row = 1;
                used.Column = 1;
                used.Rows = new Range();
                used.Rows.Count = cells.Count;
                used.Columns = new Range();
                used.Columns.Count = columns;
                return used;
            }
        }

        /// <summary>
        /// 单元格：Cells[行, 列]，从 1 开始，超出一行字段数的单元格为空
        /// </summary>
        public Range Cells
        {
            get
            {
                Range all = new Range();
                all.sheet = cells;
                return all;
            }
        }

        public Range get_Range(object cell1, object cell2)
        {
            // Returns cell1 alone and ignores cell2; Excel returns the rectangle spanning both
            // corners.
            return (Range)cell1;
        }
    }

    public class Range
    {
        internal List<string[]> sheet;
        public int Count;
        public int Row;
        public int Column;
        public Range Rows;
        public Range Columns;
        public object Text = "";

        public object this[int row, int column]
        {
            get
            {
                string[] line = sheet[row - 1];
                Range cell = new Range();
                cell.Text = column <= line.Length ? line[column - 1] : "";
                return cell;
            }
        }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    using Microsoft.Office.Core;

    public interface Application
    {
        Presentations Presentations { get; }
        void Quit();
    }

    /// <summary>
    /// PowerPoint 应用程序
    /// </summary>
    public class ApplicationClass : Application
    {
        private Presentations _Presentations = new Presentations();
        public Presentations Presentations { get { return _Presentations; } }
        public void Quit() { }
    }

    /// <summary>
    /// 演示文稿集合：打开的文件成为一张幻灯片，每个非空行一个文本形状
    /// </summary>
    public class Presentations
    {
        public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            Slide slide = new Slide();
            foreach (string line in File.ReadAllLines(fileName))
            {
                // Each non-blank line of plain text becomes a shape on one slide; PowerPoint reads
                // the slides and shapes stored in the file.
                if (line.Trim() != "")
                {
                    Shape shape = new Shape();
                    shape.TextFrame.TextRange.Text = line;
                    slide.Shapes.Add(shape);
                }
            }
            Presentation prst = new Presentation();
            prst.Slides.Add(slide);
            return prst;
        }
    }

    public class Presentation
    {
        public List<Slide> Slides = new List<Slide>();
        public void Close() { }
    }

    public class Slide
    {
        public List<Shape> Shapes = new List<Shape>();
    }

    public class Shape
    {
        public MsoTriState HasTextFrame = MsoTriState.msoTrue;
        public TextFrame TextFrame = new TextFrame();
    }

    public class TextFrame
    {
        public TextRange TextRange = new TextRange();
        public MsoTriState HasText
        {
            get { return TextRange.Text != "" ? MsoTriState.msoTrue : MsoTriState.msoFalse; }
        }
    }

    public class TextRange
    {
        public string Text = "";
    }
}
