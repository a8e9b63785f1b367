/*
 * Loading from a folder without FileExts.config enables .doc alone, matched with or without the
 * dot and in any case, and writes that default to the file.
 */
using System.IO;
using FileBone;
using Xunit;

namespace FileBone.Tests
{
    public class FBFileExtsTests
    {
        [Fact]
        public void LoadWithoutConfigKeepsDocAloneAndWritesTheFile()
        {
            string dir = FBJobsTests.NewDir();
            FBFileExts exts = new FBFileExts();
            exts.Load(dir);
            Assert.True(exts.Yes("DOC"));
            Assert.False(exts.Yes(".txt"));
            Assert.Equal(".doc", File.ReadAllText(dir + "/FileExts.config").Trim());
        }
    }
}
