/*
 * Tracks the files found during scanning in a table keyed by lowercased full path, and keeps a
 * stack of files whose summary keywords are still empty. Search adds the matching files directly
 * inside one folder. Add, Change and Load push entries that need a summary, and the caller takes
 * them with Peek and Pop. Rename, Delete and Change follow changes on disk, with Delete only
 * blanking an entry's name. Save and Load move the table to and from Files.config, and Query, Find
 * and Like read it, with Like scoring pairs through FBLike.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using System.Collections;

namespace FileBone
{
    /// <summary>
    /// 文件集合类
    /// </summary>
    public class FBFiles
    {
        /// <summary>
        /// 文件集合字典对象（目前集合的 Items.Count 最大值是 2,147,483,648-1）
        /// </summary>
        private Hashtable Items;

        /// <summary>
        /// 配置数据文件名，固定在应用程序目录下。
        /// </summary>
        private string DbFile = @"/Files.config";

        /// <summary>
        /// 要进行摘要分析的文件栈对象
        /// </summary>
        private Stack<FBFile> FileStack;

        /// <summary>
        /// 文本文件编码
        /// </summary>
        private Encoding encoder;

        /// <summary>
        /// 文件集合类构造函数
        /// </summary>
        public FBFiles()
        {
            Items = new Hashtable();
            encoder = System.Text.Encoding.GetEncoding("GB2312");
            // Files waiting for a summary sit here; the same file can be pushed more than once,
            // and Load does not empty the stack.
            FileStack = new Stack<FBFile>();
        }

        /// <summary>
        /// 集合的数量
        /// </summary>
        public int Count
        {
            get
            {
                return (Items.Count);
            }
        }

        /// <summary>
        /// 添加文件到集合
        /// </summary>
        /// <param name="file">要添加的文件</param>
        public void Add(FileInfo file)
        {
            //判断是否过滤
            if (file.Name.StartsWith("~"))
                return;
            // This also drops every file below a folder whose name begins with "~", such as
            // c:\~tmp\a.doc.
            if (file.FullName.Contains(@"\~"))
                return;

            // Empty files are never tracked; FileInfo.Length throws for a file that does not
            // exist, which the string overload catches and shows.
            if (file.Length > 0)
            {
                FBFile fa = new FBFile();
                // Paths that differ only in letter case therefore share one entry.
                fa.Name = file.FullName.ToLower();
                if (Items[fa.Name] == null)
                {
                    fa.Size = file.Length;
                    fa.Create = file.CreationTime;
                    fa.Update = file.LastWriteTime;
                    fa.Keywords = "";

                    Items.Add(fa.Name, fa);
                    FileStack.Push(fa);
                }
                else
                {
                    FBFile ft = (FBFile)(Items[fa.Name]);
                    ft.Size = file.Length;
                    ft.Create = file.CreationTime;
                    ft.Update = file.LastWriteTime;
                    // A known file is pushed again only while it has no keywords, so it can appear
                    // on the stack several times.
                    if (ft.Keywords == "")
                        FileStack.Push(ft);
                }
            }

        }

        /// <summary>
        /// 添加文件到集合
        /// </summary>
        /// <param name="filename">要添加的文件名称</param>
        public void Add(string filename)
        {
            try
            {
                FileInfo file = new FileInfo(filename);
                Add(file);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 文件修改
        /// </summary>
        /// <param name="filename">要添加的文件名称</param>
        public void Change(string filename)
        {
            // The throwaway FBFile only turns the argument into a lookup key through FBFile.Name;
            // Rename, Delete, Find and Like use the same pattern.
            FBFile fa = new FBFile();
            fa.Name = filename;
            if (Items[fa.Name] != null)
            {
                FBFile ft = (FBFile)(Items[fa.Name]);
                // Clearing the keywords marks the file for a fresh summary, and it is pushed even
                // if it is already waiting.
                ft.Keywords = "";
                Push(ft);
            }

        }

        /// <summary>
        /// 文件集合中的文件重命名
        /// </summary>
        /// <param name="oldname">文件的原名</param>
        /// <param name="newname">文件更改后的新名称</param>
        public void Rename(string oldname, string newname)
        {
            FBFile fa = new FBFile();
            fa.Name = oldname;
            if (Items[fa.Name] != null)
            {
                FBFile ft = (FBFile)(Items[fa.Name]);
                // The entry moves from its old key to the new name's key.
                Items.Remove(fa.Name);
                ft.Name = newname;
                // The indexer overwrites any entry already stored under the new name.
                Items[ft.Name] = ft;
            }
        }

        /// <summary>
        /// 删除文件集合中的文件
        /// </summary>
        /// <param name="filename">要删除的文件的名称</param>
        public void Delete(string filename)
        {
            FBFile fa = new FBFile();
            fa.Name = filename;
            if (Items[fa.Name] != null)
            {
                FBFile ft = (FBFile)(Items[fa.Name]);
                // The entry is blanked, not removed: it still counts in Count, Save, Query and
                // Like skip it, and Find returns null for it.
                ft.Name = "";
            }
        }

        /// <summary>
        /// 保存集合到磁盘
        /// </summary>
        /// <param name="path">保存目录</param>
        public void Save(string path)
        {
            string filename = path + DbFile;

            StringBuilder sb = new StringBuilder();
            IDictionaryEnumerator hashtableEnumerator = Items.GetEnumerator();
            while (hashtableEnumerator.MoveNext())
            {
                FBFile fa = (FBFile)(hashtableEnumerator.Value);
                // Blanked entries and zero-size entries are left out of the file.
                if (fa.Name != "" && fa.Size > 0)
                {
                    // Load reads each line back as space-separated fields: creation time, write
                    // time, name, size and optional keywords, with "_" in place of the space
                    // inside each time.
                    string line = fa.ToString();
                    sb.AppendLine(line);
                }
            }
            try
            {
                File.WriteAllText(filename, sb.ToString(), encoder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 加载文件集合中文件的数据
        /// </summary>
        /// <param name="path">加载目录，不包含集合数据文件名。</param>
        public void Load(string path)
        {
            string filename = path + DbFile;
            if (File.Exists(filename) == true)
            {
                try
                {
                    // Only the table is cleared, so stack entries from earlier calls stay; a time
                    // or size that fails to parse throws, and loading stops at that line with
                    // earlier lines kept.
                    Items.Clear();
                    string[] lines = File.ReadAllLines(filename, encoder);
                    foreach (string line in lines)
                    {
                        if (line.Trim() != "")
                        {
                            // Fields are split on single spaces; a line with five or more fields
                            // takes its keywords from the fifth, and with exactly four the
                            // keywords keep FBFile's default.
                            string[] items = line.Trim().Split(' ');
                            FBFile fa = new FBFile();
                            if (items.Length > 3)
                            {
                                fa.Create = DateTime.Parse(items[0].Replace("_", " "));
                                fa.Update = DateTime.Parse(items[1].Replace("_", " "));
                                fa.Name = items[2].ToLower();
                                fa.Size = long.Parse(items[3]);
                            }
                            if (items.Length > 4)
                            {
                                fa.Keywords = items[4];
                            }
                            if (Items[fa.Name] == null)
                            {
                                Items.Add(fa.Name, fa);
                            }
                            // The parsed object is pushed even when it was not stored because its
                            // name was already present.
                            if (fa.Keywords == "")
                            {
                                FileStack.Push(fa);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// 搜索目录中的文件
        /// </summary>
        /// <param name="path">要搜索的目录名称</param>
        /// <param name="fe">文件后缀对象</param>
        /// <returns>搜索到的文件数量</returns>
        public int Search(string path, FBFileExts fe)
        {
            // Only files directly inside path are looked at; subdirectories are not entered.
            if (Directory.Exists(path) == false)
            {
                return 0;
            }

            DirectoryInfo dir = new DirectoryInfo(path);
            // Subdirectories count here only to tell an empty folder apart.
            int subs = dir.GetDirectories().Length + dir.GetFiles("*.*").Length;
            if (subs == 0)
            {
                return 0;
            }

            int count  = 0;

            //添加文件
            foreach (FileInfo file in dir.GetFiles("*.*"))
            {
                // The count includes files that Add then ignores, such as names beginning with "~"
                // or zero-length files, so it is the number of matching files, not of entries
                // added.
                if (fe.Yes(file.Extension.ToLower()))
                {
                    Add(file);
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 查找文件集合中文件名称相同的文件
        /// </summary>
        /// <param name="filename">文件名称</param>
        /// <returns>文件名称相同的文件集合中的文件</returns>
        public FBFile Find(string filename)
        {
            FBFile fa = new FBFile();
            fa.Name = filename;
            if (Items[fa.Name] != null)
            {
                FBFile ft = (FBFile)(Items[fa.Name]);
                // An entry is returned only while a file still exists at its stored name.
                if (File.Exists(ft.Name))
                    return (ft);
                else
                    return (null);
            }
            else
            {
                return (null);
            }
        }

        /// <summary>
        /// 查找文件名称中包括指定字符的文件
        /// </summary>
        /// <param name="filename">包含字符</param>
        /// <returns>查找到的文件名称</returns>
        public List<string> Query(string filename)
        {
            List<string> faq = new List<string>();
            IDictionaryEnumerator hashtableEnumerator = Items.GetEnumerator();
            while (hashtableEnumerator.MoveNext())
            {
                FBFile fa = (FBFile)(hashtableEnumerator.Value);
                // Contains is case-sensitive and names from Add and Load are lowercase, so a query
                // with capitals finds none of them.
                if (fa.Name != "" && fa.Size > 0 && fa.Name.Contains(filename))
                {
                    faq.Add(fa.Name);
                }
            }
            // Results are returned sorted with string.CompareTo.
            faq.Sort((a, b) => a.CompareTo(b));
            return (faq);
        }

        /// <summary>
        /// 查找与指定文件最相似的文件集合
        /// </summary>
        /// <param name="filename">要查找的文件名</param>
        /// <returns>最相似的文件集合</returns>
        public List<FBFile> Like(string filename)
        {
            FBFile fa = new FBFile();
            fa.Name = filename;
            if (Items[fa.Name] == null)
            {
                // An unknown name gives null rather than an empty list.
                return (null);
            }

            FBFile fa0 = (FBFile)(Items[fa.Name]);
            List<FBFile> faq = new List<FBFile>();
            // The source file is the first entry added.
            faq.Add(fa0);
            IDictionaryEnumerator hashtableEnumerator = Items.GetEnumerator();
            while (hashtableEnumerator.MoveNext())
            {
                FBFile fa1 = (FBFile)(hashtableEnumerator.Value);
                if (fa1 != fa0 && fa1.Name != "" && fa1.Size > 0)
                {
                    // LikeOfFile returns 1 when the keyword score exceeds 0.95, and otherwise 0.8
                    // × keyword score + 0.2 × name score. Even a perfect name match needs a
                    // keyword score above 0.6875 to pass 0.75, so a file with no keywords scores
                    // at most 0.2 and is never added.
                    if (FBLike.LikeOfFile(fa0, fa1) > 0.75)
                    {
                        faq.Add(fa1);
                    }
                }
            }
            // After sorting by creation time, the source file is not necessarily first in the
            // list.
            faq.Sort((a, b) => a.Create.CompareTo(b.Create));
            return (faq);
        }

        /// <summary>
        /// 将文件添加到堆叠
        /// </summary>
        /// <param name="fa"></param>
        public void Push(FBFile fa)
        {
            FileStack.Push(fa);
        }

        /// <summary>
        /// 在不弹出文件的情况下查看文件堆叠上的文件
        /// </summary>
        /// <returns>文件对象</returns>
        public FBFile Peek()
        {
            // Peek gives null on an empty stack while Stack.Pop throws there, so callers check
            // Peek or StackLength before calling Pop.
            if (FileStack.Count > 0)
            {
                return (FileStack.Peek());
            }
            else
            {
                return (null);
            }
        }

        /// <summary>
        /// 从堆栈中弹出文件
        /// </summary>
        public void Pop()
        {
            FileStack.Pop();
        }

        /// <summary>
        /// 查看文件堆叠上面的文件数量
        /// </summary>
        /// <returns></returns>
        public int StackLength()
        {
            return (FileStack.Count);
        }
    }
}
