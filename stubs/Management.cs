// Stand-in for WMI (System.Management), which FBPaths.LogicalDisks queries; Mono's own throws
// NotImplementedException. It answers "select * from win32_logicaldisk" with one row per drive of
// this machine from DriveInfo.GetDrives(); when the environment variable FB_DISKS is set (folders
// separated by ','), it reports those folders as the fixed disks instead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class SelectQuery
    {
        public string QueryString;

        public SelectQuery(string queryString)
        {
            QueryString = queryString;
        }
    }

    public class ManagementObjectSearcher
    {
        private SelectQuery query;

        public ManagementObjectSearcher(SelectQuery query)
        {
            this.query = query;
        }

        /// <summary>
        /// 执行查询，返回逻辑磁盘对象：Name 为不带结尾分隔符的根目录，DriveType 为 Win32_LogicalDisk 的类型码
        /// </summary>
        public List<ManagementObject> Get()
        {
            if (query.QueryString.ToLower() != "select * from win32_logicaldisk")
                throw new NotSupportedException(query.QueryString);

            List<ManagementObject> disks = new List<ManagementObject>();
            string folders = Environment.GetEnvironmentVariable("FB_DISKS");
            if (folders != null)
            {
                foreach (string folder in folders.Split(','))
                {
                    disks.Add(new ManagementObject(folder, 3));
                }
                return disks;
            }
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                int type = 0;
                switch (drive.DriveType)
                {
                    case DriveType.NoRootDirectory: type = 1; break;
                    case DriveType.Removable: type = 2; break;
                    case DriveType.Fixed: type = 3; break;
                    case DriveType.Network: type = 4; break;
                    case DriveType.CDRom: type = 5; break;
                    case DriveType.Ram: type = 6; break;
                }
                disks.Add(new ManagementObject(drive.RootDirectory.FullName, type));
            }
            return disks;
        }
    }

    public class ManagementObject
    {
        private Hashtable properties = new Hashtable();

        internal ManagementObject(string root, int driveType)
        {
            properties["Name"] = root.TrimEnd(Path.DirectorySeparatorChar);
            properties["DriveType"] = driveType;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }
    }
}
