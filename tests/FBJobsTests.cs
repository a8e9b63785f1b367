/*
 * Drives folder and file indexing through the same calls the main window makes. It covers
 * one-folder crawl steps, summarizing queued files, saving and reloading, querying and similarity
 * scores. It also covers change, rename and delete as the watchers report them, the disk list,
 * card sizes and text extraction. Each test makes its own random temp folder, filled with files
 * whose Chinese text gives known keywords.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using FileBone;
using Xunit;

// FBKeywords fills its static tables on first use: the tests run one at a time, as the program does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileBone.Tests
{
    /// <summary>
    /// The jobs, through the classes as the main window joins them, in lower-case temp folders.
    /// </summary>
    public class FBJobsTests
    {
        /// <summary>
        /// Report repeats 项目 and 报告, so they lead its keywords; Training shares no word with it, so
        /// it serves as the unrelated file.
        /// </summary>
        const string Report = "项目报告：项目报告总结会议内容，会议决定加强管理。";
        const string Training = "员工培训计划，员工培训课程安排。";

        internal static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        static FBFileExts Exts(string lines)
        {
            string dir = NewDir();
            // One extension per line; the crawl test shows '//' lines skipped and both '*.TXT' and
            // '.doc' accepted.
            File.WriteAllText(dir + "/FileExts.config", lines);
            FBFileExts exts = new FBFileExts();
            exts.Load(dir);
            return exts;
        }

        /// <summary>
        /// Summarizes every queued file, as the timer does.
        /// </summary>
        static void SubtractAll(FBFiles files)
        {
            // Stops when Peek gives null; each file is popped before Subtract, as timer_Tick does.
            for (FBFile f = files.Peek(); f != null; f = files.Peek())
            {
                files.Pop();
                f.Subtract();
            }
        }

        [Fact]
        public void CrawlFindsSubfoldersListedFilesAndTheirKeywords()
        {
            string root = NewDir();
            Directory.CreateDirectory(root + "/sub");
            File.WriteAllText(root + "/a.txt", Report);
            File.WriteAllText(root + "/b.doc", Report);
            File.WriteAllText(root + "/c.md", Report);
            FBFileExts exts = Exts("// documents\r\n*.TXT\r\n.doc\r\n");
            FBPaths paths = new FBPaths();
            FBFiles files = new FBFiles();

            // One timer step by hand: root is popped and its one subfolder and two listed files
            // are counted. The subfolder is left on top of the folder stack, and c.md is not
            // listed.
            paths.Add(root);
            FBPath fp = paths.Peek();
            paths.Pop();
            Assert.Equal(1, paths.Search(fp.Name));
            Assert.Equal(2, files.Search(fp.Name, exts));
            Assert.Equal(root + "/sub", paths.Peek().Name);
            // Querying by the root gives the full names of listed files only, sorted.
            Assert.Equal(new List<string> { root + "/a.txt", root + "/b.doc" }, files.Query(root));

            SubtractAll(files);
            string[] keys = files.Find(root + "/a.txt").Keywords.Split('_');
            // The first two keywords are compared as a set, since their order isn't fixed.
            Assert.Equal(new HashSet<string> { "项目", "报告" }, new HashSet<string> { keys[0], keys[1] });
            Assert.Contains("项目_", files.Find(root + "/b.doc").Keywords);

            // A missing folder counts 0 in both searches instead of throwing, and an empty
            // collection peeks null.
            Assert.Equal(0, paths.Search(root + "/missing"));
            Assert.Equal(0, files.Search(root + "/missing", exts));
            Assert.Null(new FBPaths().Peek());
        }

        [Fact]
        public void SavedIndexesLoadBackWithNamesSizesAndKeywords()
        {
            string root = NewDir();
            string config = NewDir();
            File.WriteAllText(root + "/a b.txt", Report);
            File.WriteAllText(root + "/c.txt", Training);
            FBPaths paths = new FBPaths();
            FBFiles files = new FBFiles();
            paths.Add(root);
            files.Search(root, Exts(".txt"));
            SubtractAll(files);
            // A name with a space checks that the saved index keeps names whole.
            string keywords = files.Find(root + "/a b.txt").Keywords;
            // 3,000,000,000 is above int's 2,147,483,647, so the size must survive Save and Load
            // as a long.
            files.Find(root + "/c.txt").Size = 3000000000L;
            paths.Save(config);
            files.Save(config);

            FBPaths paths2 = new FBPaths();
            paths2.Load(config);
            Assert.Equal(1, paths2.Count);
            Assert.Equal(root, paths2.Peek().Name);
            FBFiles files2 = new FBFiles();
            files2.Load(config);
            Assert.Equal(keywords, files2.Find(root + "/a b.txt").Keywords);
            // Size is the byte count, and each Chinese character is 3 bytes in UTF-8.
            Assert.Equal(Encoding.UTF8.GetByteCount(Report), files2.Find(root + "/a b.txt").Size);
            Assert.Equal(3000000000L, files2.Find(root + "/c.txt").Size);
            // Loaded folders are queued again (Peek gives root), but loaded files are not put back
            // on the summary stack.
            Assert.Equal(0, files2.StackLength());
        }

        [Fact]
        public void QueryIsSortedAndFindDropsAFileGoneFromDisk()
        {
            string root = NewDir();
            FBFiles files = new FBFiles();
            foreach (string name in new string[] { "c.txt", "a.txt", "b.txt" })
            {
                File.WriteAllText(root + "/" + name, Report);
                files.Add(root + "/" + name);
            }
            // Added in the order c, a, b; Query gives them sorted.
            Assert.Equal(new List<string> { root + "/a.txt", root + "/b.txt", root + "/c.txt" }, files.Query(root));

            File.Delete(root + "/c.txt");
            Assert.NotNull(files.Find(root + "/a.txt"));
            Assert.Null(files.Find(root + "/c.txt"));
        }

        [Fact]
        public void LikeListsFilesThatShareKeywords()
        {
            string root = NewDir();
            File.WriteAllText(root + "/a.txt", Report);
            // b holds Report plus 附件, so it shares a's keywords, and c doesn't. Like includes a
            // itself, and the names are sorted because Like's order isn't checked.
            File.WriteAllText(root + "/b.txt", Report + "附件");
            File.WriteAllText(root + "/c.txt", Training);
            FBFiles files = new FBFiles();
            files.Search(root, Exts(".txt"));
            SubtractAll(files);

            List<string> like = new List<string>();
            foreach (FBFile f in files.Like(root + "/a.txt"))
            {
                like.Add(f.Name);
            }
            like.Sort();
            Assert.Equal(new List<string> { root + "/a.txt", root + "/b.txt" }, like);
        }

        [Fact]
        public void EarlierKeywordsWeighMoreAndAllHitsGiveOne()
        {
            StringBuilder all = new StringBuilder();
            StringBuilder first = new StringBuilder();
            StringBuilder last = new StringBuilder();
            for (int i = 0; i < 100; i++)
            {
                // Keys k1000 to k1099 are all distinct; the first 50 in order go to first, the
                // rest to last.
                string key = "k" + (1000 + i);
                all.Append(key + "_");
                (i < 50 ? first : last).Append(key + "_");
            }
            FBFile destination = new FBFile();
            destination.Name = "/x/dest.txt";
            destination.Keywords = all.ToString();

            // 100 keys and the trailing '_': weights 101 down to 2, 5150 in all; names share nothing.
            Assert.Equal(0.8 * 3825 / 5150, FBLike.LikeOfFile(Source(first), destination), 10);
            Assert.Equal(0.8 * 1325 / 5150, FBLike.LikeOfFile(Source(last), destination), 10);
            // A full keyword match gives 1.0 outright, not 0.8, though the names share nothing.
            Assert.Equal(1.0, FBLike.LikeOfFile(Source(all), destination));

            // A name without an extension is compared whole: "readme" is part of "readme2".
            destination.Name = "/x/readme2.txt";
            FBFile source = Source(new StringBuilder());
            source.Name = "/x/readme";
            // Empty keywords add nothing, so 0.2 is the whole name share.
            Assert.Equal(0.2, FBLike.LikeOfFile(source, destination), 10);
        }

        static FBFile Source(StringBuilder keywords)
        {
            FBFile source = new FBFile();
            source.Name = "/x/qqqq.txt";
            source.Keywords = keywords.ToString();
            return source;
        }

        [Fact]
        public void ChangeQueuesAgainDeleteAndRenameChangeTheList()
        {
            string root = NewDir();
            File.WriteAllText(root + "/a.txt", Report);
            File.WriteAllText(root + "/b.txt", Training);
            FBFiles files = new FBFiles();
            files.Search(root, Exts(".txt"));
            SubtractAll(files);

            // Change clears the keywords and puts the file back on the stack.
            files.Change(root + "/a.txt");
            Assert.Equal(1, files.StackLength());
            Assert.Equal("", files.Peek().Keywords);
            SubtractAll(files);
            Assert.NotEqual("", files.Find(root + "/a.txt").Keywords);

            files.Delete(root + "/b.txt");
            Assert.Equal(new List<string> { root + "/a.txt" }, files.Query(root));
            // The file is moved on disk before Rename, the order in which a watcher reports it.
            // The later Search finds d.txt already listed and adds no duplicate.
            File.Move(root + "/a.txt", root + "/d.txt");
            files.Rename(root + "/a.txt", root + "/d.txt");
            Assert.Equal(new List<string> { root + "/d.txt" }, files.Query(root));
            files.Search(root, Exts(".txt"));
            Assert.Equal(new List<string> { root + "/d.txt" }, files.Query(root));

            Directory.CreateDirectory(root + "/s1");
            FBPaths paths = new FBPaths();
            paths.Add(root + "/s1");
            Directory.Move(root + "/s1", root + "/s2");
            paths.Rename(root + "/s1", root + "/s2");
            // Adding the renamed folder again keeps a single entry.
            paths.Add(root + "/s2");
            Assert.Equal(1, paths.Count);
        }

        [Fact]
        public void LogicalDisksReportsTheFoldersOfFbDisks()
        {
            Environment.SetEnvironmentVariable("FB_DISKS", "/tmp/one,/tmp/two");
            try
            {
                // LogicalDisks adds '\' to each name and joins the names with ','; FBMain passes
                // that form through DirectoryInfo.
                Assert.Equal(@"/tmp/one\,/tmp/two\", new FBPaths().LogicalDisks());
            }
            finally
            {
                // Cleared in finally so later tests see the machine's own drives.
                Environment.SetEnvironmentVariable("FB_DISKS", null);
            }
        }

        [Fact]
        public void Show2SizesTheCardByMode()
        {
            FBFile f = new FBFile();
            f.Name = "/x/a.txt";
            f.Keywords = "项目_报告_";
            PictureBox pb = new PictureBox();
            // The same PictureBox gets a new image on each call: copy is 20 wider than first, and
            // the plain mode 20 taller.
            f.Show2(pb, "first");
            Assert.Equal(new System.Drawing.Size(240, 148), pb.Image.Size);
            f.Show2(pb, "copy");
            Assert.Equal(new System.Drawing.Size(260, 148), pb.Image.Size);
            f.Show2(pb, "");
            Assert.Equal(new System.Drawing.Size(240, 168), pb.Image.Size);
        }

        [Fact]
        public void TextOfAFileIsItsTextAlone()
        {
            string root = NewDir();
            File.WriteAllText(root + "/a.txt", Report);
            Assert.Equal(Report, new FBFile().Text(root + "/a.txt"));
            // Here releasing the Office objects fails, and that error is no part of the text.
            File.WriteAllText(root + "/b.doc", Report);
            Assert.Equal(Report, new FBFile().Text(root + "/b.doc"));
            File.WriteAllText(root + "/c.ppt", Report);
            // The PowerPoint stub makes one shape per non-blank line, and each shape's text comes
            // back followed by a new line.
            Assert.Equal(Report + Environment.NewLine, new FBFile().Text(root + "/c.ppt"));
        }
    }
}
