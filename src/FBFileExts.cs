/*
 * Keeps the set of file extensions that count as wanted files, stored one per line in
 * FileExts.config as GB2312 text. Load fills a table keyed by the normalised extension; when the
 * file is missing it seeds the table with .doc and writes the file at once. Save writes the stored
 * values back, and Yes answers whether an extension is in the table. Until Load has run the table
 * is empty and Yes returns false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections;

namespace FileBone
{
    /// <summary>
    /// 文件后缀对象类
    /// </summary>
    public class FBFileExts
    {
        /// <summary>
        /// 后缀对象集合的字典对象
        /// </summary>
        private Hashtable Items;

        /// <summary>
        /// 后缀对象配置文件名
        /// </summary>
        private string DbFile = @"/FileExts.config";

        /// <summary>
        /// 文本文件编码
        /// </summary>
        private Encoding encoder;

        /// <summary>
        /// 文件后缀对象类构造函数
        /// </summary>
        public FBFileExts()
        {
            Items = new Hashtable();
            encoder = System.Text.Encoding.GetEncoding("GB2312");
        }

        /// <summary>
        /// 保存文件后缀对象集合
        /// </summary>
        /// <param name="path">保存文件后缀对象集合配置文件的路径</param>
        public void Save(string path)
        {
            // No separator is added here because DbFile already begins with one.
            string filename = path + DbFile;

            StringBuilder sb = new StringBuilder();
            IDictionaryEnumerator hashtableEnumerator = Items.GetEnumerator();
            while (hashtableEnumerator.MoveNext())
            {
                // Values are written, not keys, so an entry loaded as "*.txt" is saved as "*.txt"
                // and becomes the key ".txt" again on the next Load.
                string ext = (string)(hashtableEnumerator.Value);
                sb.AppendLine(ext);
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
        /// 加载文件后缀对象集合
        /// </summary>
        /// <param name="path">加载文件后缀对象集合配置文件的路径</param>
        public void Load(string path)
        {
            string filename = path + DbFile;
            if (File.Exists(filename) == false)
            {
                // With no config file yet, .doc is the only accepted extension, and Save writes
                // that one line out straight away.
                Items.Add(".doc", ".doc");
                Save(path);
            }
            else
            {
                try
                {
                    // The table is not cleared first, so the file's lines are added to whatever is
                    // already there.
                    string[] lines = File.ReadAllLines(filename, encoder);
                    foreach (string line in lines)
                    {
                        if (line.Trim() != "" && line.StartsWith("//") == false)
                        {
                            // Example: the line "  *.TXT " gives the key ".txt" and the value
                            // "*.txt"; a later line with the same key is ignored.
                            string ext = line.Trim().ToLower().Replace("*.",".");
                           if (Items[ext] == null)
                             {
                                Items.Add(ext, line.Trim().ToLower());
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
        /// 查看指定名称文件的后缀是否保存在文件后缀对象集合中
        /// </summary>
        /// <param name="ext">文件名称</param>
        /// <returns>是</returns>
        public bool Yes(string ext)
        {
            // A null argument throws here; "TXT" and ".txt" both become ".txt", and an empty
            // string becomes ".".
            string ext0 = ext.ToLower();
            if (ext0.StartsWith(".") == false)
            {
                ext0 = "." + ext0;
            }
              if(Items[ext0]!=null)
              {
                  return (true);
              }
              return (false);
        }

    }
}
