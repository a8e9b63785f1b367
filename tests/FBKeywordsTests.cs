using System.Collections.Generic;
using FileBone;
using Xunit;

namespace FileBone.Tests
{
    public class FBKeywordsTests
    {
        [Fact]
        public void PureKeywordsPutsRepeatedDictionaryWordsFirstAndDropsStopWords()
        {
            string keys = FBKeywords.PureKeywords("项目报告：我们的项目报告已经完成。会议 project plan project");
            string[] words = keys.Split('_');
            // The repeated words come first in no fixed order, so they are compared as a set.
            Assert.Equal(new HashSet<string> { "项目", "报告", "project" }, new HashSet<string> { words[0], words[1], words[2] });
            Assert.Contains("完成", words);
            Assert.Contains("会议", words);
            Assert.DoesNotContain("我们", words);
            Assert.DoesNotContain("已经", words);

            // Text with no words at all gives "*".
            Assert.Equal("*", FBKeywords.PureKeywords("，。!"));
        }

        [Fact]
        public void PureWordsReturnsTheRepeatedDictionaryWords()
        {
            string words = FBKeywords.PureWords("项目报告，项目报告。会议");
            // The words are separated by spaces, with a trailing space trimmed.
            Assert.Equal(new HashSet<string> { "项目", "报告" }, new HashSet<string>(words.Trim().Split(' ')));
        }
    }
}
