/*
 * Holds one directory's path, times and scan counters, and turns itself into the space-separated
 * line that FBPaths writes to its config file.
 */
using System;
using System.Text;

namespace FileBone
{
    /// <summary>
    /// 目录对象类
    /// </summary>
    public class FBPath
    {
        /// <summary>
        /// 目录名称
        /// </summary>
        private string _Name = "";

        /// <summary>
        /// 目录创建时间
        /// </summary>
        private DateTime _Create = DateTime.Now;

        /// <summary>
        /// 目录变动时间
        /// </summary>
        private DateTime _Update = DateTime.Now;

        /// <summary>
        /// 目录的直接子目录数量
        /// </summary>
        private int _Childs;

        /// <summary>
        /// 目录的文件数量
        /// </summary>
        private int _FileCount;

        /// <summary>
        /// 堆叠累计循环次数
        /// </summary>
        private int _Loop;

        /// <summary>
        /// 目录对象构造函数
        /// </summary>
        public FBPath()
        {
        }

        /// <summary>
        /// 目录名称
        /// </summary>
        public string Name
        {
            get
            {
                // Spaces come back on reading, so a name set as "C:\My Docs" reads as "c:\my
                // docs".
                return (_Name.Replace("%20", " "));
            }
            set
            {
                _Name = value;
                // The stored form is lowercase with each space as %20, so "C:\My Docs" is kept as
                // "c:\my%20docs"; a null value throws.
                _Name = _Name.ToLower().Replace(" ", "%20");
            }
        }

        /// <summary>
        /// 目录创建时间
        /// </summary>
        public DateTime Create
        {
            get
            {
                return (_Create);
            }
            set
            {
                _Create = value;
            }
        }

        /// <summary>
        /// 目录变动时间
        /// </summary>
        public DateTime Update
        {
            get
            {
                return (_Update);
            }
            set
            {
                _Update = value;
            }
        }

        /// <summary>
        /// 目录的子目录数量
        /// </summary>
        public int Childs
        {
            get
            {
                // FBPaths.Search lowers this by one, never below zero, each time a child of this
                // folder is searched, and PushAll requeues the folder while it is above zero.
                return (_Childs);
            }
            set
            {
                _Childs = value;
            }
        }

        /// <summary>
        /// 目录的文件数量
        /// </summary>
        public int FileCount
        {
            get
            {
                // PushAll requeues the folder while this is above zero.
                return (_FileCount);
            }
            set
            {
                _FileCount = value;
            }
        }

        /// <summary>
        /// 目录堆叠累计循环次数
        /// </summary>
        public int Loop
        {
            get
            {
                return (_Loop);
            }
            set
            {
                _Loop = value;
            }
        }

        /// <summary>
        /// 路径对象的文本序列化
        /// </summary>
        /// <returns>序列化的文本描述</returns>
        public string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Each time keeps "_" instead of a space so it stays one field; FBPaths.Load swaps the
            // "_" back before parsing.
            sb.Append(_Create.ToString("yyyy-MM-dd_HH:mm:ss") + " ");
            sb.Append(_Update.ToString("yyyy-MM-dd_HH:mm:ss") + " ");
            // The raw name is written with %20 in place of spaces, so the line always splits into
            // exactly three fields on spaces.
            sb.Append(_Name);
            return (sb.ToString());
        }

    }
}
