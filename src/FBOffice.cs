/*
 * Extracts plain text from a file for keyword indexing. Office2Text chooses a reader by file
 * extension: Word, Excel and PowerPoint files ending in .doc, .xls and .ppt are opened through
 * Office COM automation in an application instance of their own, and any other file is read whole
 * as text. Each Office reader checks that the file exists, collects text into a StringBuilder,
 * closes the document without saving, quits the application and releases its COM objects, then
 * forces garbage collection so the runtime drops its remaining COM wrappers.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace FileBone
{
    /// <summary>
    /// 办公文档的解码
    /// </summary>
    public static class FBOffice
    {
        /// <summary>
        /// Calls Marshal.ReleaseComObject again and again while the returned reference count is
        /// above 1.
        /// </summary>
        private static void ReleaseAllRef(Object obj)
        {
            try
            {
                while (Marshal.ReleaseComObject(obj) > 1);
            }
            finally
            {
                obj = null;
            }
        }

        private static string Word2Text(object fileName)
        {
            // The message is returned in place of document text.
            if (!File.Exists(fileName as string)) return "没有找到" + fileName + "文件!";

            // Missing.Value fills each optional COM parameter left at Word's default.
            object miss = Missing.Value;
            // Word's Open takes ConfirmConversions second and ReadOnly third.
            object confirmConversions = true;
            object isReadOnly = true;

            // falseValue is passed as AddToRecentFiles on Open and as the save option when
            // quitting after an error.
            object falseValue = false;

            StringBuilder detail = new StringBuilder();
            Microsoft.Office.Interop.Word._Application wordApplication = null;
            try
            {
                wordApplication = new Microsoft.Office.Interop.Word.ApplicationClass();
                wordApplication.Visible = false;
                Microsoft.Office.Interop.Word._Document wordDocument = wordApplication.Documents.Open(ref fileName,
                    ref confirmConversions, ref isReadOnly, ref falseValue, ref miss, ref miss,
                    ref miss, ref miss, ref miss, ref miss, ref miss,
                    ref miss, ref miss, ref miss, ref miss);
                // Content.Text is the document's main body text as one string.
                detail.Append(wordDocument.Content.Text);
                object saveOption = WdSaveOptions.wdDoNotSaveChanges; //不保存
                wordDocument.Close(ref saveOption, ref miss, ref miss);
                wordApplication.Quit(ref saveOption, ref miss, ref miss);
                // Releasing and collecting after Quit lets the runtime drop its COM wrappers so
                // the hidden Word process can end.
                ReleaseAllRef(wordDocument);
                wordDocument = null;
                wordApplication = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception)
            {
                // On failure Word is told to quit, so no hidden Word process stays behind, and
                // only the text read so far is returned, never the error text.
                if (wordApplication != null)
                    wordApplication.Quit(ref falseValue, ref miss, ref miss);
            }
            return detail.ToString();
        }

        private static string Excel2Text(string fileName)
        {
            if (!File.Exists(fileName)) return "没有找到" + fileName + "文件!";

            StringBuilder detail = new StringBuilder();
            Microsoft.Office.Interop.Excel.Application app = null;
            Workbooks workbooks = null;
            Microsoft.Office.Interop.Excel.Workbook book = null;
            Microsoft.Office.Interop.Excel.Worksheet sheet = null;
            Microsoft.Office.Interop.Excel.Range rng = null;
            object missing = Missing.Value;

            try
            {
                app = new Microsoft.Office.Interop.Excel.ApplicationClass();
                // DisplayAlerts off keeps Excel from stopping on dialogs while it runs unseen.
                app.UserControl = true;
                app.DisplayAlerts = false;
                app.Application.Workbooks.Open(fileName, missing, missing,
                    missing, missing, missing, missing, missing, missing,
                    missing, missing, missing, missing, missing, missing);
                workbooks = app.Workbooks;
                // The opened workbook is taken as index 1 of the Workbooks collection; these COM
                // collections are 1-based.
                book = workbooks[1];
                int countSheets = book.Worksheets.Count;

                for (int k = 0; k < countSheets; k++)
                {
                    sheet = (Microsoft.Office.Interop.Excel.Worksheet)book.Worksheets[k + 1];
                    if (sheet == null) break;
                    int rows = sheet.UsedRange.Rows.Count;
                    int columns = sheet.UsedRange.Columns.Count;
                    // The used range need not start at A1: cells are read from its first row and
                    // column.
                    int row0 = sheet.UsedRange.Row;
                    int column0 = sheet.UsedRange.Column;
                    // An empty used range ends the sheet loop, so sheets after it are not read.
                    if (rows < 1 || columns < 1) break;
                    for (int r = 0; r < rows; r++)
                    {
                        for (int c = 0; c < columns; c++)
                        {
                            // Each cell is read on its own through Text, the value as Excel
                            // displays it; cells are separated by spaces and each row ends with a
                            // newline. Example: a used range starting at B3 gives row0 3 and
                            // column0 2, so r = 0, c = 0 reads B3.
                            rng = sheet.get_Range(sheet.Cells[r + row0, c + column0], sheet.Cells[r + row0, c + column0]);
                            if (rng != null) detail.Append(rng.Text + " ");
                            else detail.Append(" ");
                        }
                        detail.AppendLine("");
                    }
                }
            }
            finally
            {
                // There is no catch, so an exception still reaches the caller after this cleanup;
                // objects are released inner first (range, sheet, book, workbooks) before the
                // application quits.
                if (app != null)
                {
                    if (workbooks != null)
                    {
                        if (book != null)
                        {
                            if (sheet != null)
                            {
                                if (rng != null)
                                {
                                    Marshal.ReleaseComObject(rng);
                                    rng = null;
                                }
                                Marshal.ReleaseComObject(sheet);
                                sheet = null;
                            }
                            book.Close(false, missing, missing);
                            Marshal.ReleaseComObject(book);
                            book = null;
                        }
                        workbooks.Close();
                        Marshal.ReleaseComObject(workbooks);
                        workbooks = null;
                    }
                    app.Application.Workbooks.Close();
                    app.Quit();
                    ReleaseAllRef(app);
                    app = null;

                    GC.Collect();//强行销毁   
                    GC.WaitForPendingFinalizers();
                }
            }
            return detail.ToString();
        }

        private static string Powerpoint2Text(string fileName)
        {
            if (!File.Exists(fileName)) return "没有找到" + fileName + "文件!";
            StringBuilder detail = new StringBuilder();
            PowerPoint.Application ppt = null;
            try
            {
                ppt = new PowerPoint.ApplicationClass();
                // The arguments open the presentation read-only, not as untitled, and without a
                // window.
                PowerPoint.Presentation prst = ppt.Presentations.Open(fileName,
                    MsoTriState.msoCTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);
                foreach (PowerPoint.Slide s in prst.Slides)// 某一单页幻灯片
                {
                    foreach (PowerPoint.Shape c in s.Shapes)// 某一单页幻灯片的某一对象
                    {
                        // Only shapes whose text frame holds text are read; each adds one line.
                        if (c.HasTextFrame == MsoTriState.msoTrue && c.TextFrame.HasText == MsoTriState.msoTrue)
                        {// 确保有文字
                            detail.AppendLine(c.TextFrame.TextRange.Text);
                        }
                    }
                }
                prst.Close();
                ppt.Quit();
                ReleaseAllRef(ppt);
                ppt = null;
                prst = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception)
            {
                // As for Word: PowerPoint is told to quit and no error text is returned as slide text.
                if (ppt != null)
                    ppt.Quit();
            }
            return detail.ToString();
        }

        /// <summary>
        /// 从Word/Excel/PPT中获取文本，也可用于转换为Txt/Html
        /// </summary>
        public static string Office2Text(object file)
        {
            // The path is lower-cased before dispatch, and only the exact endings .doc, .xls and
            // .ppt select an Office reader; any other ending, .docx included, takes the plain-text
            // branch.
            string f = (file as string).ToLower();
            if (f.EndsWith(".doc"))
            {
                return Word2Text(f);
            }
            else if (f.EndsWith(".xls"))
            {
                return Excel2Text(f);
            }
            else if (f.EndsWith(".ppt"))
            {
                return Powerpoint2Text(f);
            }
            else
            {
                string c = "";
                if (File.Exists(f))
                {
                    // Encoding.Default is the system's default code page; a missing file returns
                    // an empty string.
                    c = File.ReadAllText(f, Encoding.Default);
                }
                return c;
            }
        }
    }
}
