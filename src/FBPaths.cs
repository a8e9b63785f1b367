/*
 * Tracks the directories to scan in a table keyed by their lowercased, %20-encoded path, plus a
 * stack of directories waiting to be searched. Search adds the filtered immediate subfolders of
 * one folder through Add, which pushes each new one, and takes one off the parent's Childs
 * counter. Peek returns the top folder and, once the stack is empty, refills it from the whole
 * table with PushAll, so scanning cycles. Pop removes the folder when the caller is done. Load and
 * Save keep the table in Paths.config, and LogicalDisks lists the hard-disk roots to start from.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections;
using System.Management;

namespace FileBone
{
    /// <summary>
    /// 目录对象集合类
    /// </summary>
    public class FBPaths
    {
        /// <summary>
        /// 目录集合字典对象
        /// </summary>
        private Hashtable Items;

        /// <summary>
        /// 目录对象堆叠数据对象
        /// </summary>
        private Stack<FBPath> PathStack;

        /// <summary>
        /// 目录集合配置文件名
        /// </summary>
        private string DbFile = @"/Paths.config";

        /// <summary>
        /// 文本文件编码
        /// </summary>
        private Encoding encoder;

        /// <summary>
        /// 目录对象集合的构造函数
        /// </summary>
        public FBPaths()
        {
            Items = new Hashtable();
            // Folders waiting to be searched; Add and Load push new entries, and Peek refills the
            // stack from the whole table once it is empty.
            PathStack = new Stack<FBPath>();
            encoder = System.Text.Encoding.GetEncoding("GB2312");
        }

        /// <summary>
        /// 取磁盘的盘符
        /// </summary>
        /// <returns>用文件分隔符分隔的磁盘盘符</returns>
        public string LogicalDisks()
        {
            // Each logical disk is read from WMI's Win32_LogicalDisk class.
            SelectQuery query = new SelectQuery("select * from win32_logicaldisk");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            StringBuilder sb = new StringBuilder();
            foreach (ManagementObject disk in searcher.Get())
            {
                string line = disk["Name"].ToString();
                try
                {
                    // Only DriveType "3", labelled as a hard disk, adds to the result; the other
                    // labels only change the local text, and a failure reading the type is
                    // swallowed.
                    string item = disk["DriveType"].ToString();
                    switch (item)
                    {
                        case "0":
                            line += " 未知设备";
                            break;
                        case "1":
                            line += " 未分区";
                            break;
                        case "2":
                            line += " 可移动磁盘";
                            break;
                        case "3":
                            line += " 硬盘";
                            // Each root gets a backslash and a trailing comma, so drive C: adds
                            // "C:\,".
                            sb.Append(disk["Name"].ToString()+"\\,");
                            break;
                        case "4":
                            line += " 网络驱动器";
                            break;
                        case "5":
                            line += " 光驱";
                            break;
                        case "6":
                            line += " 内存磁盘";
                            break;
                    }
                }
                catch (Exception)
                {
                    line += "设备未准备好";
                }
            }
            string names = sb.ToString();
            // The last comma is cut, so hard disks C: and D: give "C:\,D:\"; with no hard disk the
            // string is empty and Substring(0, -1) throws ArgumentOutOfRangeException.
            names = names.Substring(0, names.Length - 1);
            return (names);
        }

        /// <summary>
        /// 目录集合的数量
        /// </summary>
        public int Count
        {
            get
            {
                return (Items.Count);
            }
        }

        /// <summary>
        /// 判断是否需要跳过的目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool Skip(string path)
        {
            path = path.ToLower();
            // The trailing backslash means only paths below a windows folder match; a FullName
            // ending in \windows itself passes.
            if (path.Contains(@"\windows\"))
                return true;
            if (path.Contains(@"\winnt\"))
                return true;
            if (path.Contains(@"\winxp\"))
                return true;

            // This also covers \program files (x86).
            if (path.Contains(@"\program files"))
                return true;

            if (path.Contains(@"\local settings"))
                return true;
            if (path.Contains(@"\application data"))
                return true;
            if (path.Contains(@"\cookies"))
                return true;
            if (path.Contains(@"\favorites"))
                return true;
            if (path.Contains(@"\程序\"))
                return true;

            if (path.Contains(@"\msocache"))
                return true;
            if (path.Contains(@"\inetpub"))
                return true;
            if (path.Contains(@"\intel"))
                return true;
            // Matching is by substring anywhere in the path, so \temp also catches \template and
            // \temporary, and \intel catches a folder named intelligence.
            if (path.Contains(@"\temp"))
                return true;
            if (path.Contains(@"\temprary"))
                return true;
            if (path.Contains(@"\template"))
                return true;

            if (path.Contains(@"\nethood"))
                return true;
            if (path.Contains(@"\printhood"))
                return true;
            if (path.Contains(@"\recent"))
                return true;
            if (path.Contains(@"\sendto"))
                return true;
            if (path.Contains(@"\temporary internet files\"))
                return true;
            return (false);
        }

        /// <summary>
        /// 添加目录到目录集合
        /// </summary>
        /// <param name="dir">目录</param>
        public void Add(DirectoryInfo dir)
        {
             //判断是否过滤
            if (Skip(dir.FullName.ToLower()) == true)
                return;
            // Folders named with a leading "{" or "~" are never tracked.
            if (dir.Name.StartsWith("{"))
                return;
            if (dir.Name.StartsWith("~"))
                return;

            FBPath fa = new FBPath();
            fa.Name = dir.FullName.ToLower();
            // A new folder is stored and pushed for searching; a known folder only has its times
            // refreshed and is not pushed again.
            if (Items[fa.Name] == null )
            {
                fa.Create = dir.CreationTime;
                fa.Update = dir.LastWriteTime;
                Items.Add(fa.Name, fa);
                Push(fa);
            }
            else
            {
                FBPath ft = (FBPath)(Items[fa.Name]);
                ft.Create = dir.CreationTime;
                ft.Update = dir.LastWriteTime;
            }
        }

        /// <summary>
        /// 添加目录到目录集合
        /// </summary>
        /// <param name="pathname">目录的全名</param>
        public void Add(string pathname)
        {
            try
            {
                // A malformed path throws in the DirectoryInfo constructor; the message is shown
                // and nothing is added.
                DirectoryInfo dir = new DirectoryInfo(pathname);
                Add(dir);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 目录的重命名
        /// </summary>
        /// <param name="oldname">目录原来的名称</param>
        /// <param name="newname">目录的新名称</param>
        public void Rename(string oldname, string newname)
        {
            FBPath fa = new FBPath();
            fa.Name = oldname;
            if (Items[fa.Name] != null)
            {
                FBPath ft = (FBPath)(Items[fa.Name]);
                // The entry moves from its old key to the new name's key.
                Items.Remove(fa.Name);
                ft.Name = newname;
                // The new name passes through FBPath.Name, so the new key is lowercased and
                // %20-encoded, and it overwrites any entry already under that key.
                Items[ft.Name] = ft;
            }
        }

        /// <summary>
        /// 从目录集合中删除目录
        /// </summary>
        /// <param name="pathname">要删除的目录的全名</param>
        public void Delete(string pathname)
        {
            FBPath fa = new FBPath();
            fa.Name = pathname;
            if (Items[fa.Name] != null)
            {
                FBPath ft = (FBPath)(Items[fa.Name]);
                // The entry stays in the table and in Count; Save drops it, but PushAll does not
                // look at names and can still push it.
                ft.Name = "";
            }

        }

        /// <summary>
        /// 加载目录集合数据
        /// </summary>
        /// <param name="path">加载数据的目录，不包括数据文件名</param>
        public void Load(string path)
        {
             string filename = path + DbFile;
            if ( File.Exists(filename) == true)
            {
                try
                {
                    // Only the table is cleared; folders already on the stack remain.
                    Items.Clear();
                    string[] lines = File.ReadAllLines(filename, encoder);
                    foreach (string line in lines)
                    {
                        if (line.Trim() != "" && line.StartsWith("//") == false)
                        {
                            // The table is keyed by the parsed name: on a duplicate name the first
                            // line wins. A line with fewer than three fields adds an entry with an
                            // empty name.
                            if (Items[line] == null)
                            {
                                string[] items = line.Trim().Split(' ');
                                FBPath fa = new FBPath();
                                // A line holds creation time, write time and encoded name, as in
                                // yyyy-MM-dd_HH:mm:ss yyyy-MM-dd_HH:mm:ss c:\my%20docs; a time
                                // that fails to parse throws, and loading stops at that line with
                                // earlier lines kept.
                                if (items.Length > 2)
                                {
                                    fa.Create = DateTime.Parse(items[0].Replace("_", " "));
                                    fa.Update = DateTime.Parse(items[1].Replace("_", " "));
                                    fa.Name = items[2].ToLower();                                    
                                }
                                if (Items[fa.Name] == null)
                                {
                                    Items.Add(fa.Name, fa);
                                    // Each folder added from the file is pushed, so after Load the
                                    // saved set waits to be searched.
                                    Push(fa);
                                }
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
        /// 保存目录集合
        /// </summary>
        /// <param name="path">保存数据的目录，不包括数据文件名</param>
        public void Save(string path)
        {
            try
            {
                string filename = path + DbFile;

                StringBuilder sb = new StringBuilder();
                IDictionaryEnumerator hashtableEnumerator = Items.GetEnumerator();
                while (hashtableEnumerator.MoveNext())
                {
                    FBPath fa = (FBPath)(hashtableEnumerator.Value);
                    // Blanked entries are left out of the file.
                    if (fa.Name != "")
                    {
                        string line = fa.ToString();
                        sb.AppendLine(line);
                    }
                }
                // Any failure while building or writing the text shows a message instead of
                // throwing.
                File.WriteAllText(filename, sb.ToString(), encoder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        
        /// <summary>
        /// 搜索目录下的直接子目录
        /// </summary>
        /// <param name="path">要搜索的目录</param>
        /// <returns></returns>
        public int Search(string path)
        {
            if (Directory.Exists(path) == false)
            {
                return 0;
            }

            // Errors from GetDirectories or GetFiles, such as denied access, are not caught here
            // and reach the caller.
            DirectoryInfo dir = new DirectoryInfo(path);
            // Files count here only to tell an empty folder apart; the files themselves are not
            // read.
            int subs = dir.GetDirectories().Length + dir.GetFiles("*.*").Length;
            if (subs == 0)
            {
                return 0;
            }

            DirectoryInfo pa = dir.Parent;
            if (pa != null)
            {
                FBPath pr = new FBPath();
                pr.Name = pa.FullName.ToLower();
                if (Items[pr.Name] != null)
                {
                    FBPath pp = (FBPath)(Items[pr.Name]);
                    // Example: a parent with Childs 2 drops to 1 after one child is searched and
                    // to 0 after a second, after which PushAll requeues it only for its files or a
                    // recent write.
                    if (pp.Childs > 0)
                        pp.Childs -= 1;
                }
            }

            int count = 0;

            //添加子目录
            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                //判断目录是否需要过滤
                string name = subdir.FullName.ToLower();
                // These checks exclude a folder by blanking the local name; Add then applies Skip
                // and its own "{" and "~" rules.
                if (name.Contains("\\system volume information"))
                    name = "";
                if (name.Contains("\\temporary internet files"))
                    name = "";
                if (subdir.Name.StartsWith("{"))
                    name = "";
                if (name.Contains("\\recycler"))
                    name = "";
                if (name != "")
                {
                     Add(subdir);                        
                     // The count grows even when Add skips the folder or already knows it, so the
                     // result is the number of subfolders passing these checks, not the number
                     // newly stored.
                     count++;
                }
            }
            return (count);
        }

        /// <summary>
        /// 将整个目录集合放入堆叠中
        /// </summary>
        private void PushAll()
        {
            IDictionaryEnumerator hashtableEnumerator = Items.GetEnumerator();
            while (hashtableEnumerator.MoveNext())
            {
                FBPath fa = (FBPath)(hashtableEnumerator.Value);
                // A folder is queued again if it still has unsearched children, holds files, or
                // was written within the last three days; one with Childs 0, FileCount 0 and a
                // write time five days old is left out.
                if (fa.Childs > 0)
                {
                    PathStack.Push(fa);
                }
                else
                 if (fa.FileCount > 0 || fa.Update > DateTime.Now.AddDays(-3))
                {
                    PathStack.Push(fa);
                }
            }
        }

        /// <summary>
        /// 将目录对象放入目录堆叠中
        /// </summary>
        /// <param name="fa">目录对象</param>
        public void Push(FBPath fa)
        {
            // A null argument is ignored.
            if (fa == null)
                return;

            PathStack.Push(fa);
        }

        /// <summary>
        /// 在不弹出目录的情况下查看堆叠上的路径
        /// </summary>
        /// <returns>路径</returns>
        public FBPath Peek()
        {
             if (PathStack.Count == 0)
            {
                // An empty stack is refilled from the whole collection, so scanning cycles through
                // the folders again; when no folder qualifies, null is returned.
                PushAll();
            }
            return (PathStack.Count > 0 ? PathStack.Peek() : null);
        }

        /// <summary>
        /// 从堆栈中弹出目录
        /// </summary>
        public void Pop()
        {
            if (PathStack.Count > 0)
            {
                 // Unlike FBFiles.Pop, popping an empty stack here does nothing.
                 PathStack.Pop();
            }
        }

        /// <summary>
        /// 查看堆栈上路径的数量
        /// </summary>
        /// <returns></returns>
        public int StackLength()
        {
            return (PathStack.Count);
        }
    }
}
