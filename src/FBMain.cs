/*
 * Runs the main window of a background file indexer. It loads the extension, folder and file
 * collections from the program folder and watches each logical disk it can. On a 100 ms timer it
 * pops one folder to scan and one file to summarize. Watcher events and timer ticks both change
 * the same paths and files collections. Enter in the query box lists matching names; picking one
 * shows its text and a card for each similar file, and closing saves folders and files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FileBone
{
    /// <summary>
    /// 主窗口：加载集合，监视磁盘，定时扫描目录和摘要文件，查询并显示相似文件
    /// </summary>
    public class FBMain : Form
    {
        private FBFileExts exts = new FBFileExts();
        private FBPaths paths = new FBPaths();
        private FBFiles files = new FBFiles();

        private Timer timer = new Timer();
        private TextBox query = new TextBox();
        private ListBox list = new ListBox();
        private TextBox text = new TextBox();
        private FlowLayoutPanel cards = new FlowLayoutPanel();
        private Label status = new Label();

        /// <summary>
        /// 各硬盘的监视器，窗口存在期间保持引用
        /// </summary>
        private List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();

        /// <summary>
        /// 状态栏上计数前面的提示
        /// </summary>
        private string message = "";

        /// <summary>
        /// 主窗口构造函数
        /// </summary>
        public FBMain()
        {
            Text = "FileBone";
            Width = 1000;
            Height = 700;
            cards.Dock = DockStyle.Fill;
            cards.AutoScroll = true;
            text.Dock = DockStyle.Top;
            text.Height = 200;
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Vertical;
            list.Dock = DockStyle.Left;
            list.Width = 360;
            query.Dock = DockStyle.Top;
            status.Dock = DockStyle.Bottom;
            // Docking runs from the last added control back to the first. So status and query take
            // the full width at bottom and top, the list takes the left side between them, text
            // sits above the cards, and cards, added first, fills what is left.
            Controls.Add(cards);
            Controls.Add(text);
            Controls.Add(list);
            Controls.Add(query);
            Controls.Add(status);

            query.KeyDown += new KeyEventHandler(query_KeyDown);
            list.SelectedIndexChanged += new EventHandler(list_SelectedIndexChanged);
            // Each tick handles at most one folder and one file, so the crawl advances about ten
            // of each per second.
            timer.Interval = 100;
            timer.Tick += new EventHandler(timer_Tick);
            Load += new EventHandler(FBMain_Load);
            FormClosing += new FormClosingEventHandler(FBMain_FormClosing);
        }

        /// <summary>
        /// 加载集合，首次运行时添加全部硬盘，并监视每个硬盘
        /// </summary>
        private void FBMain_Load(object sender, EventArgs e)
        {
            exts.Load(Application.StartupPath);
            paths.Load(Application.StartupPath);
            files.Load(Application.StartupPath);
            // The disks come as one comma-joined string, and each root ends in '\' (see the
            // LogicalDisks test).
            string[] disks = paths.LogicalDisks().Split(',');
            // Disks are added only when nothing was loaded, so only a first run starts from whole
            // disks.
            if (paths.Count == 0)
            {
                foreach (string disk in disks)
                {
                    paths.Add(disk);
                }
            }
            foreach (string disk in disks)
            {
                try
                {
                    // Mono maps the '\' that LogicalDisks appends only through DirectoryInfo.
                    FileSystemWatcher watcher = new FileSystemWatcher(new DirectoryInfo(disk).FullName);
                    watcher.IncludeSubdirectories = true;
                    // Events are raised on the window's thread, so the handlers never run at the
                    // same time as timer_Tick.
                    watcher.SynchronizingObject = this;
                    watcher.Created += new FileSystemEventHandler(watcher_Created);
                    watcher.Changed += new FileSystemEventHandler(watcher_Changed);
                    watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
                    watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
                    watcher.EnableRaisingEvents = true;
                    watchers.Add(watcher);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            timer.Start();
        }

        private void watcher_Created(object sender, FileSystemEventArgs e)
        {
            // Judged when the event arrives: a new folder is queued for scanning, and a file only
            // if its extension is listed. A path that is already gone is judged by its extension.
            if (Directory.Exists(e.FullPath))
                paths.Add(e.FullPath);
            else if (exts.Yes(Path.GetExtension(e.FullPath)))
                files.Add(e.FullPath);
        }

        private void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Passed on for any path; per the tests, Change puts a listed file back on the summary
            // stack with empty keywords.
            files.Change(e.FullPath);
        }

        private void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            // The event doesn't say whether a file or a folder moved, and the old path can't be
            // checked, so both collections are told.
            files.Rename(e.OldFullPath, e.FullPath);
            paths.Rename(e.OldFullPath, e.FullPath);
        }

        private void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            files.Delete(e.FullPath);
            paths.Delete(e.FullPath);
        }

        /// <summary>
        /// 每次扫描一个目录，摘要一个文件
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                FBPath fp = paths.Peek();
                if (fp != null)
                {
                    paths.Pop();
                    // PushAll reads Childs and FileCount when it refills the stack.
                    fp.Childs = paths.Search(fp.Name);
                    fp.FileCount = files.Search(fp.Name, exts);
                    fp.Loop++;
                }
            }
            catch (Exception)
            {
                // A folder that can't be read (no rights, say) has been popped: the crawl goes on.
            }
            FBFile f = files.Peek();
            if (f != null)
            {
                files.Pop();
                f.Subtract();
            }
            // message is set only when a selected file is gone, and it stays before the counts
            // until the next selection.
            status.Text = message + "文件 " + files.Count + " 待摘要 " + files.StackLength()
                + "  目录 " + paths.Count + " 待扫描 " + paths.StackLength();
        }

        private void query_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                list.Items.Clear();
                foreach (string name in files.Query(query.Text.ToLower()))
                {
                    list.Items.Add(name);
                }
            }
        }

        /// <summary>
        /// 显示所选文件的文本和相似文件的卡片
        /// </summary>
        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = (string)list.SelectedItem;
            if (name == null)
                return;
            cards.Controls.Clear();
            text.Text = "";
            message = "";
            // Find gives null for a file no longer on disk; the view stays empty and the status
            // bar names the file on the next tick.
            if (files.Find(name) == null)
            {
                message = name + " 已不存在  ";
                return;
            }
            text.Text = new FBFile().Text(name);
            List<FBFile> like = files.Like(name);
            // Cards flow in rows. The first card opens a row, and a card the same size as the
            // first joins it as a copy. Any other size breaks after the previous card and starts a
            // row of its own. Sizes 100, 100, 250, 300 give two cards on row one, then one card
            // per row.
            for (int i = 0; i < like.Count; i++)
            {
                string mode = "";
                if (i == 0)
                    mode = "first";
                else if (like[i].Size == like[0].Size)
                    mode = "copy";
                else
                    cards.SetFlowBreak(cards.Controls[i - 1], true);
                PictureBox pb = new PictureBox();
                like[i].Show2(pb, mode);
                cards.Controls.Add(pb);
            }
        }

        private void FBMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            paths.Save(Application.StartupPath);
            files.Save(Application.StartupPath);
        }
    }
}
