using System;
using System.IO;

namespace FileBone
{
    /// <summary>
    /// 相似度计算类
    /// </summary>
    public static class FBLike
    {
        /// <summary>
        /// 通过文件的摘要数据计算相似度
        /// </summary>
        /// <param name="source">源文件</param>
        /// <param name="destination">目标文件</param>
        /// <returns>相似度</returns>
        private static double LikeOfKeyword(FBFile source, FBFile destination)
        {
            // Keyword strings shorter than 2 characters score 0.
            if (source.Keywords.Length < 2)
                return (0);
            if (destination.Keywords.Length < 2)
                return (0);

            // Every key except the last is tried, and earlier keys weigh more: each hit adds its own
            // weight keys.Length - i, so all hits give full/full = 1.
            string[] keys = destination.Keywords.Split('_');
            int good = 0, full = 0;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                full += keys.Length - i;
                if (source.Keywords.Contains(keys[i]))
                {
                    good += (keys.Length - i);
                }
            }
          
            return ((double)good / full);
        }

        /// <summary>
        /// 通过文件的大小计算相似度
        /// </summary>
        /// <param name="source">源文件</param>
        /// <param name="destination">目标文件</param>
        /// <returns>相似度</returns>
        private static double LikeOfBytes(FBFile source,FBFile destination)
        {
            long ft = Math.Abs(source.Size - destination.Size);
 
            return (ft / (double)Math.Max(source.Size,destination.Size));
        }

        /// <summary>
        /// 通过文件的名称计算相似度
        /// </summary>
        /// <param name="source">源文件</param>
        /// <param name="destination">目标文件</param>
        /// <returns>相似度</returns>
        private static double LikeOfName(FBFile source, FBFile destination)
        {
  
            FileInfo fia = new FileInfo(source.Name);
 
            FileInfo fib = new FileInfo(destination.Name);

            // The extension is removed before comparing, so "a.doc" and "a.txt" compare as "a" and
            // "a" and score 1; a name without an extension is compared whole.
            string faa = fia.Extension == "" ? fia.Name.ToLower() : fia.Name.ToLower().Replace(fia.Extension.ToLower(),"");          
            string fab = fib.Extension == "" ? fib.Name.ToLower() : fib.Name.ToLower().Replace(fib.Extension.ToLower(),"");

            // When one name contains the other, the score is 1 outright.
            if (faa.Contains(fab))
                return (1);
            if (fab.Contains(faa))
                return(1);

            if (faa.Length > fab.Length)
            {
                int good = 0;
                // This counts the prefixes of the shorter name, of length 2 and up, that occur in
                // the longer one. For example, "abcd" against "abxy": only "ab" occurs, giving 1/4
                // = 0.25.
                for (int i = fab.Length; i > 1; i--)
                {
                    string qa = fab.Substring(0, i);
                    if (faa.Contains(qa))
                        good += 1;
                }
                return (good / (double)fab.Length);
            }
            else
            {
                int good = 0;
                for (int i = faa.Length; i > 1; i--)
                {
                    string qa = faa.Substring(0, i);
                    if (fab.Contains(qa))
                        good += 1;
                }
                return (good / (double)faa.Length);
            }
        }

        /// <summary>
        /// 综合多种因素计算两个文件的相似度
        /// </summary>
        /// <param name="source">源文件</param>
        /// <param name="destination">目标文件</param>
        /// <returns></returns>
        public static double LikeOfFile(FBFile source,FBFile destination)
        {
            double keyrate = LikeOfKeyword(source,destination);
            // Keyword agreement above 0.95 returns a full match without checking the name.
            if (keyrate > 0.95)
                return (1);
            
            double nmrate = LikeOfName(source, destination);
            // The weights are 0.8 for keywords and 0.2 for name, so the name adds at most 0.2. To
            // pass the 0.75 cut-off in Like, keyrate must exceed 0.6875 even when the names match
            // fully.
            return (keyrate * 0.8 + nmrate * 0.2);
        }
        
    }
}
