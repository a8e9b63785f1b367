/*
 * Holds one indexed file's record: its path, size, creation and update times, and a keyword
 * string, and can write that record as one space-separated line. Subtract fills the keywords by
 * reading the file's text through FBOffice.Office2Text and reducing it with
 * FBKeywords.PureKeywords, while Text returns the extracted text itself. Show2 paints the record
 * as a small card into a WinForms PictureBox, wrapping the path and the keyword list inside fixed
 * pixel bounds. Exceptions during extraction are stored in a private field instead of being
 * thrown, so callers see empty keywords or the stored message.
 */
using System;
using System.IO;
using System.Text;

namespace FileBone
{
    /// <summary>
    /// 文件项类，用于搜索/检索
    /// </summary>
    public class FBFile
    {
        private long _Size=0;
        public long Size
        {
            set {_Size=value;}
            get {return _Size;}
        }
        /// <summary>
        /// _Name keeps the encoded form (lower case, spaces as %20), so it holds no spaces and can
        /// be written as one field by ToString; the Name getter decodes it for file-system calls.
        /// </summary>
        private string _Name="";
        /// <summary>
        /// 统一绝对路径，小写，空格替换为%20,用/分割目录结构
        /// </summary>
        public string Name
        {
            get{return _Name.Replace("%20"," ");}
            set
            {
                _Name=value;
                // Lower-casing happens before encoding, so paths that differ only in case give the
                // same Name. Example: "C:\My Docs\a.doc" is stored as "c:\my%20docs\a.doc" and
                // read back through Name as "c:\my docs\a.doc".
                _Name=_Name.ToLower().Replace(" ","%20");
            }
        }
        /// <summary>
        /// Both timestamps default to the moment the object is built, so a record whose times are
        /// never set shows its construction time.
        /// </summary>
        private DateTime _Create=DateTime.Now;
        /// <summary>
        /// 初始文件创建的时间
        /// </summary>
        public DateTime Create
        {
            get{return _Create;}
            set{_Create=value;}
        }
        private DateTime _Update=DateTime.Now;
        /// <summary>
        /// 根据文件修改时间
        /// </summary>
        public DateTime Update
        {
            get{return _Update;}
            set{_Update=value;}
        }

        /// <summary>
        /// 文件分词的结果
        /// </summary>
        private string _Keywords="";
        /// <summary>
        /// Holds what FBKeywords.PureKeywords returned: words joined by '_', or "*" when no word
        /// was found; Show2 splits it on '_' to draw it.
        /// </summary>
        public string Keywords
        {
            get{return _Keywords;}
            set{_Keywords=value;}
        }

        /// <summary>
        /// Keeps the message of the last exception caught by Subtract or Text; nothing clears it,
        /// and Text returns it when no text was read.
        /// </summary>
        private string _Err = "";

        public FBFile() //创建
        {
        }

        /// <summary>
        /// 转换为文本
        /// </summary>
        public string ToString()
        {
            // Writes Create, Update, the encoded _Name, Size and Keywords separated by single
            // spaces. The date format joins date and time with '_' and the name holds %20 instead
            // of spaces, so the first four fields contain no spaces and the line splits back into
            // them on spaces.
            StringBuilder sb=new StringBuilder();
            sb.Append(_Create.ToString("yyyy-MM-dd_HH:mm:ss")+" ");
            sb.Append(_Update.ToString("yyyy-MM-dd_HH:mm:ss")+" ");
            sb.Append(_Name+" ");
            sb.Append(_Size+" ");
            sb.Append(_Keywords);
            return sb.ToString();
        }

        /// <summary>
        /// 提取关键词，如果只进行文件头读取，必须要调用
        /// </summary>
        public void Subtract()
        {
            try
            {
                // Extraction runs only while Keywords is empty, so a repeat call or a record whose
                // keywords were loaded elsewhere does no Office work; the decoded Name is used so
                // paths with spaces are found.
                if (_Keywords == "" && File.Exists(Name))
                {
                    string w = FBOffice.Office2Text(Name);
                    // An empty extraction leaves Keywords empty, so a later call tries the file
                    // again.
                    if (w != "")
                    {
                        _Keywords = FBKeywords.PureKeywords(w);
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is kept only as a message; Keywords stays as it was.
                _Err = ex.Message;
            }
        }

        public string Text(string filename)
        {
            try
            {
                // Reading the text also overwrites this record's Name with the given path,
                // lower-cased and encoded.
                Name = filename;
                if (File.Exists(Name))
                {
                    return FBOffice.Office2Text(Name);
                }
            }
            catch (Exception ex)
            {
                _Err = ex.Message;
            }
            // Reached when the file is missing or extraction threw; the result is then the last
            // stored error, or an empty string if none occurred.
            return _Err;
        }

        public void Show2(System.Windows.Forms.PictureBox pb, string mode)
        {
            // The mode picks the layout: "copy" makes a 260x148 bitmap with a 20 px strip on the
            // left, "first" a plain 240x148 card, and any other mode a 240x168 bitmap with a 20 px
            // strip on top. The arrow in that top strip is drawn only when mode is the empty
            // string.
            int xOffset = 0;
            int yOffset = 0;
            switch (mode)
            {
                case "copy": xOffset = 20; pb.Width = 240 + xOffset;pb.Height = 148;break;
                case "first": pb.Width = 240; pb.Height = 148; break;
                default:yOffset = 20; pb.Width = 240; pb.Height = 148 + yOffset; break;
            }
            // The PictureBox is resized first because the bitmap takes its size from it; a new
            // bitmap is painted on every call and assigned to pb.Image at the end.
            System.Drawing.Bitmap bm = new System.Drawing.Bitmap(pb.Width, pb.Height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bm);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            // The whole bitmap is cleared to white, then the card body and a 17 px header strip
            // are filled inside the offset area, leaving the arrow strip white.
            g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White)
                , new System.Drawing.Rectangle(0, 0, pb.Width - 1, pb.Height - 1));
            if (mode == "copy")
            {
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(220, 220, 220))
                    , new System.Drawing.Rectangle(xOffset, 0, pb.Width - xOffset - 1, pb.Height - 1));
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200, 200, 200))
                    , new System.Drawing.Rectangle(xOffset, 0, pb.Width - xOffset - 1, 17));
                g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Gray, 1), new System.Drawing.Rectangle(xOffset, 0, pb.Width - xOffset - 1, pb.Height - 1));
            }
            else if (mode == "first")
            {
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(240, 240, 200))
                    , new System.Drawing.Rectangle(0, 0, pb.Width - 1, pb.Height - 1));
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200, 240, 200))
                    , new System.Drawing.Rectangle(0, 0, pb.Width - 1, 17));
                g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Black, 1), new System.Drawing.Rectangle(0, 0, pb.Width - 1, pb.Height - 1));
            }
            else
            {
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(240, 240, 200))
                    , new System.Drawing.Rectangle(0, yOffset, pb.Width - 1, pb.Height - yOffset - 1));
                g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(200, 240, 200))
                    , new System.Drawing.Rectangle(0, yOffset, pb.Width - 1, 17));
                g.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Black, 1)
                    , new System.Drawing.Rectangle(0, yOffset, pb.Width - 1, pb.Height - yOffset - 1));
            }
            System.Drawing.Font f = new System.Drawing.Font("宋体", 9);
            System.Drawing.Font f2 = new System.Drawing.Font("宋体", 7);
            System.Drawing.SolidBrush b1 = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(0, 0, 0));
            System.Drawing.SolidBrush b2 = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(80, 80, 80));
            System.Drawing.SolidBrush b3 = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(184, 0, 0));

            // x and y are card-relative; xOffset and yOffset are added only when drawing, so the
            // same wrap limits work in every mode.
            int x = 10;
            int y = 20;

            // Splitting on backslashes and putting one back before every segment but the first
            // lets the path wrap only at directory boundaries. The segment at index 0 and the last
            // segment are painted in dark red.
            string[] aPath = Name.Split('\\');
            for (int i = 0; i < aPath.Length; i++)
            {
                if (aPath[i].Trim() == "") continue;
                if (i > 0) aPath[i] = @"\" + aPath[i];
                System.Drawing.SolidBrush b = b1;
                if (i == 0 || i >= aPath.Length - 1) b = b3;
                // Measured widths are cut by 3 px to tighten the spacing MeasureString leaves
                // around text. On a 240 px "first" card a segment stays on the current line while
                // x + width < 230.
                int x1 = (int)g.MeasureString(aPath[i], f).Width - 3;
                if (x + x1 < pb.Width - xOffset - 10)
                {
                    g.DrawString(aPath[i], f, b, new System.Drawing.PointF(x + xOffset, y + yOffset));
                    x += x1;
                }
                else
                {
                    // A segment that does not fit starts a new 13 px line. If it is still at least
                    // 220 px wide (pb.Width - xOffset - 20 in both 240 px and 260 px "copy"
                    // cards), it is drawn one character at a time, wrapping whenever x reaches
                    // that bound.
                    y += 13;
                    x = 10;
                    if (x1 < pb.Width - xOffset - 20)
                    {
                        g.DrawString(aPath[i], f, b, new System.Drawing.PointF(x + xOffset, y + yOffset));
                        x += x1;
                    }
                    else
                    {
                        for (int j = 0; j < aPath[i].Length; j++)
                        {
                            g.DrawString(aPath[i].Substring(j, 1), f, b, new System.Drawing.PointF(x + xOffset, y + yOffset));
                            x += (int)g.MeasureString(aPath[i].Substring(j,1), f).Width - 3;
                            if (x >= pb.Width - xOffset - 20)
                            {
                                x = 10;
                                y += 13;
                            }
                        }
                    }
                }
            }

            // The keyword block starts two lines below the last path line.
            x = 10; y += 26;
            string[] aWords = Keywords.Split('_');
            for (int i = 0; i < aWords.Length && i < 30 && y < pb.Height - yOffset - 40 ; i++)
            {
                if (aWords[i].Trim() == "") continue;
                int x1 = (int)g.MeasureString(aWords[i], f).Width;
                if (x + x1 < pb.Width - xOffset - 10)
                {
                    g.DrawString(aWords[i]+",", f2, b2, new System.Drawing.PointF(x + xOffset, y + yOffset));
                    x += x1;
                }
                else
                {
                    y += 13;
                    x = 10;
                    g.DrawString(aWords[i]+",", f2, b2, new System.Drawing.PointF(x + xOffset, y + yOffset));
                    x += x1;
                }
            }

            if (mode == "copy")
            {
                x = 10; y = 3;
                g.DrawString("COPY TO...", f2, b2, new System.Drawing.PointF(x + xOffset, y + yOffset));
                // h is the card's vertical middle (74 for a 148 px card); the four lines form a
                // right-pointing arrow in the left strip, from (0,67) to the tip at (19,74) and
                // back to (0,81).
                int h = pb.Height / 2;

                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(0, h - 7),
                    new System.Drawing.Point(13, h - 7));
                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(13, h - 7),
                    new System.Drawing.Point(19, h));
                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(19, h),
                    new System.Drawing.Point(13, h + 7));
                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(0, h + 7),
                    new System.Drawing.Point(13, h + 7));

                g.DrawString("copy", new System.Drawing.Font("宋体", 4), b2, new System.Drawing.PointF(0,h-3));
            }
            if (mode == "")
            {
                // w is the horizontal middle (120); the lines form a downward arrow in the top
                // strip spanning x 103 to 137 with its tip at (120,19).
                int w = pb.Width / 2;

                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(w - 17, 0),
                    new System.Drawing.Point(w - 17, 13));
                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(w - 17, 13),
                    new System.Drawing.Point(w, 19));
                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(w, 19),
                    new System.Drawing.Point(w + 17, 13));
                g.DrawLine(new System.Drawing.Pen(System.Drawing.Color.LightGray, 1), new System.Drawing.Point(w + 17, 13),
                    new System.Drawing.Point(w + 17, 0));
                g.DrawString("update", new System.Drawing.Font("宋体", 5), b2,
                    new System.Drawing.PointF(w - 12, 3));
            }
            // The creation time sits in the header strip 120 px left of the bitmap's right edge,
            // and the byte count 20 px above the bitmap's bottom.
            x = pb.Width - xOffset - 120; y = 3;
            g.DrawString(Create.ToString("yyyy-MM-dd HH:mm:ss"), f2, b2, new System.Drawing.PointF(x + xOffset, y + yOffset));

            x = 10; y = pb.Height - yOffset - 20;
            g.DrawString(Size.ToString()+" bytes", f2, b2, new System.Drawing.PointF(x+xOffset,y+yOffset));
            pb.Image = bm;
        }
    }
}
