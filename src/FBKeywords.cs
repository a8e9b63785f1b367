/*
 * Turns free text into keyword strings for indexing, using a word dictionary (hWords), a table of
 * blocked words (hFilter), a string of blocked single Chinese characters and a space-delimited
 * list of blocked English words. PureWords scans the text character by character, matching Chinese
 * runs against three- and two-character dictionary entries and collecting English letter runs,
 * then returns the dictionary words that occurred more than once, most frequent first.
 * PureKeywords applies the same kind of matching to the Chinese characters and English words
 * pulled from the whole string and returns words joined by '_'. Both fill the shared tables on
 * first use, count occurrences in SingleWord objects and order them with CompareReverse.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

namespace FileBone
{
	public static partial class FBKeywords
	{
		/// <summary>
		/// Lookups only test for a non-null value, so both tables act as sets keyed by the word.
		/// </summary>
		static Hashtable hWords=new Hashtable();

		static Hashtable hFilter=new Hashtable();

		/// <summary>
		/// Characters in this string are never emitted as single-character fragments; the test is a
		/// substring check, so a longer fragment is blocked only if it appears in this string
		/// exactly as written.
		/// </summary>
		static string cfilter="从当的等都而该个和很或及即几仅可了哪那你您且如尚甚是他它网为我勿也已以应由又于予与月在则者这之至中最";
		/// <summary>
		/// Each English stop word stands between spaces, and lookups put a space on both sides, so
		/// "com" matches " com " while a word such as "om" does not match inside it.
		/// </summary>
		static string efilter=" http www com gov net nbsp asp aspx php jsp copyright copy all rights reserved uploadfile "
			+"href jpg gif inc tag images image false true powered discuz bbs viewthread php "
			+"smilies default target blank ldquo rdquo middot mdash ";

		static int MAX_WORDS=3000;// 全文分词上限,包括英文/中文
		static int MAX_ENGLISH_WORDS=3000;// 全文分词上限,英文
		static int MAX_CHINESE_WORDS=3000;// 全文分词上限,中文
		static int MAX_ENGLISH_WORD_LENGTH=16;// 单词长度上限
		/// <summary>
		/// PureWords reads at most this many characters (10240) of its input; later text is
		/// ignored.
		/// </summary>
		static int MAX_FILE_LENGTH=1024*10;//分析文件长度的上限
		/// <summary>
		/// Both methods return at most 100 keywords.
		/// </summary>
		static int MAX_KEYWORDS=100;//单文件的分词上限

		/// <summary>
		/// 过滤出英文单词串
		/// </summary>
		/// <param name="inputString">断字符串</param>
		/// <returns>只返回纯英文部分，中间有空格</returns>
		static string PureEnglish(string inputString)
		{
			Regex ss=new Regex("[^a-z]",RegexOptions.IgnoreCase);
			// Every non-letter becomes a space, so splitting the result on ' ' yields the
			// letter-only words plus empty strings.
			return ss.Replace(inputString," ");
		}

		static string PureChinese(string inputString)
		{
			Regex ss=new Regex(@"[^\u4e00-\u9fa5]",RegexOptions.IgnoreCase);
			// Everything outside U+4E00–U+9FA5 is removed, so Chinese characters on both sides of
			// punctuation, digits or Latin text end up adjacent.
			return ss.Replace(inputString,"");
		}

		/// <summary>
		/// 处理全文分词
		/// </summary>
		/// <param name="inputData">待处理的文本</param>
		/// <returns></returns>
		public static string PureWords(string inputData)
		{
			// The tables are filled lazily: the first call that finds hWords empty runs
			// Initialize.
			if(hWords.Count==0)
				Initialize();

			Hashtable htHashes=new Hashtable();
			ASCIIEncoding aCoder=new ASCIIEncoding();
			// ASCII encoding turns every non-ASCII char into '?' (63), but a surrogate pair would
			// give only one byte, so each surrogate half is first made a '?' of its own: byte i
			// then lines up with inputData[i], and 63 marks a Chinese or other non-ASCII char. A
			// literal '?' in the text falls into the same branch.
			byte[] ArrCSdata=aCoder.GetBytes(Regex.Replace(inputData.ToLower(),"[\ud800-\udfff]","?"));
			int c_Type_English=1,c_Type_Other=0,c_Type_Chinese=63,c_Type_Letter=97;

			StringBuilder outString=new StringBuilder();
			int v_Len=ArrCSdata.Length,c_CurrType=0,c_PreType=c_Type_English,c_CurChineseWords=0;
			string v_ChineseWord="";int v_EnglishWords=0;
			string v_EnglishWord="";
			for(int i=0;i<v_Len && i<MAX_FILE_LENGTH;i++)
			{
				// Scanning stops as soon as any of the three counters reaches its cap, each 3000.
				if((c_CurChineseWords+v_EnglishWords)>=MAX_WORDS || c_CurChineseWords>=MAX_CHINESE_WORDS || v_EnglishWords>=MAX_ENGLISH_WORDS)
					break;
				
				c_CurrType=ArrCSdata[i];
				if(c_CurrType==c_Type_Chinese)
				{
					// A Chinese character ends any English run, which is kept only if it has 2 to
					// 15 letters and is not a blocked word. Letters are copied from inputData, so
					// kept words keep their input case.
					if(v_EnglishWord!="")
					{
						if(!efilter.Contains(" "+v_EnglishWord+" ") && v_EnglishWord.Length>1 && v_EnglishWord.Length<MAX_ENGLISH_WORD_LENGTH)
						{
							outString.Append(v_EnglishWord+" ");
							v_EnglishWords++;
						}
						v_EnglishWord="";
					}
					v_ChineseWord+=inputData.Substring(i,1);
					// The Chinese buffer is resolved each time it holds three characters, longest
					// match first. With buffer ABC: ABC is dropped if blocked, or counted and
					// cleared if in the dictionary; otherwise AB is dropped or counted the same
					// way and C stays; otherwise A is emitted as a fragment unless blocked, and BC
					// stays for the next character.
					if(v_ChineseWord.Length==3)
					{
						if(hFilter[v_ChineseWord]!=null) //被过滤
						{
							v_ChineseWord="";
							c_PreType=c_Type_Chinese;
							continue;
						}
						if(hWords[v_ChineseWord]!=null) //词汇表中
						{
							// htHashes counts only dictionary hits: a first hit stores Freq 0 and
							// each repeat adds 1.
							SingleWord sw1;
							if(htHashes[v_ChineseWord]==null)
							{
								sw1=new SingleWord();
								sw1.Name=v_ChineseWord;
								htHashes.Add(v_ChineseWord,sw1);
							}
							else
							{
								sw1=(SingleWord)htHashes[v_ChineseWord];
								sw1.Freq++;
							}
							outString.Append(v_ChineseWord+" ");
							c_CurChineseWords++;
							v_ChineseWord="";
							c_PreType=c_Type_Chinese;
							continue;
						}
						string v_ChineseWord2=v_ChineseWord.Substring(0,2);
						if(hFilter[v_ChineseWord2]!=null) //在过滤表中
						{
							v_ChineseWord=v_ChineseWord.Substring(2);
							c_PreType=c_Type_Chinese;
							continue;
						}
						if(hWords[v_ChineseWord2]!=null) //在词汇表中
						{
							SingleWord sw1;
							if(htHashes[v_ChineseWord2]==null)
							{
								sw1=new SingleWord();
								sw1.Name=v_ChineseWord2;
								htHashes.Add(v_ChineseWord2, sw1);
							}
							else
							{
								sw1=(SingleWord)htHashes[v_ChineseWord2];
								sw1.Freq++;
							}
							v_ChineseWord=v_ChineseWord.Substring(2);
							c_CurChineseWords++;
							outString.Append(v_ChineseWord2+" ");
							c_PreType=c_Type_Chinese;
							continue;
						}
						//对碎片词处理
						string v_ChineseChar=v_ChineseWord.Substring(0,1);
						if(!cfilter.Contains(v_ChineseChar) && PureChinese(v_ChineseChar).Length==v_ChineseChar.Length)
						{
							outString.Append(v_ChineseChar+" ");
							c_CurChineseWords++;
						}
						v_ChineseWord=v_ChineseWord.Substring(1);
					}
					c_PreType=c_Type_Chinese;
				}
				else if(c_CurrType>=97 && c_CurrType<=122)
				{//a-z,convert to lower case
					v_EnglishWord+=inputData.Substring(i,1);
					// When letters follow a Chinese run, the one or two buffered characters are
					// flushed: dropped if blocked, else emitted as a dictionary word or fragment.
					// These emissions are not recorded in htHashes.
					if(c_PreType!=c_Type_Letter && v_ChineseWord!="") //转换了类型，但字符串不为空
					{
						if(hFilter[v_ChineseWord]!=null) //被过滤
						{
							v_ChineseWord="";
							c_PreType=c_Type_Letter;
							continue;
						}
						if(hWords[v_ChineseWord]!=null) //词汇表中
						{
							outString.Append(v_ChineseWord+" ");
							c_CurChineseWords++;
							v_ChineseWord="";
							c_PreType=c_Type_Letter;
							continue;
						}
						//对碎片词处理
						if(!cfilter.Contains(v_ChineseWord) && PureChinese(v_ChineseWord).Length==v_ChineseWord.Length)
						{
							outString.Append(v_ChineseWord+" ");
							c_CurChineseWords++;
						}
						v_ChineseWord="";
					}
					c_PreType=c_Type_Letter;
				}
				else
				{
					// Only the first separator after a run flushes the buffers; further separators
					// only keep the type as Other.
					if(c_PreType!=c_Type_Other)
					{
						if(v_ChineseWord!="")
						{
							if(hFilter[v_ChineseWord]!=null) //被过滤
							{
								v_ChineseWord="";
								c_PreType=c_Type_Other;
								continue;
							}
							if(hWords[v_ChineseWord]!=null) //词汇表中
							{
								outString.Append(v_ChineseWord+" ");
								c_CurChineseWords++;
								v_ChineseWord="";
								c_PreType=c_Type_Other;
								continue;
							}
							{//对碎片词处理
								if(!cfilter.Contains(v_ChineseWord) && PureChinese(v_ChineseWord).Length==v_ChineseWord.Length)
								{
									outString.Append(v_ChineseWord+" ");
									c_CurChineseWords++;
								}
							}
							v_ChineseWord="";
						}
						if(v_EnglishWord!="")
						{
							// A ';' does not close the English run, so letters after it are
							// appended to the same word; any other separator closes it.
							if(inputData.Substring(i,1)!=";")//一般单词都以空格为结束符
							{//对非空格分界的英文单词处理，如"sex."
								if(!efilter.Contains(" "+v_EnglishWord+" ") && v_EnglishWord.Length>1 && v_EnglishWord.Length<MAX_ENGLISH_WORD_LENGTH)
								{
									outString.Append(v_EnglishWord+" ");
									v_EnglishWords++;
								}
								v_EnglishWord="";
							}
						}
					}
					c_PreType=c_Type_Other;
				}
			}
			//处理尾串
			if(v_ChineseWord!="")
			{
				// After the loop the leftover Chinese run is emitted unless blocked; like the
				// other flushes, this adds nothing to htHashes.
				if(hFilter[v_ChineseWord]==null)//未被过滤
				{
					if(hWords[v_ChineseWord]!=null) //  词汇表中
					{
						outString.Append(v_ChineseWord+" ");
						v_ChineseWord="";
						c_PreType=c_Type_Other;
					}
					if(!cfilter.Contains(v_ChineseWord) && PureChinese(v_ChineseWord).Length==v_ChineseWord.Length)
					{
						outString.Append(v_ChineseWord+" ");
					}
				}
				v_ChineseWord="";
			}
			if(v_EnglishWord!="")
			{
				if(!efilter.Contains(" "+v_EnglishWord+" ") && v_EnglishWord.Length>1 && v_EnglishWord.Length<MAX_ENGLISH_WORD_LENGTH)
				{
					outString.Append(v_EnglishWord+" ");
				}
				v_EnglishWord="";
			}
			
			ArrayList al=new ArrayList();// 对hash表进行排序
			IDictionaryEnumerator dic=htHashes.GetEnumerator();
			while(dic.MoveNext())
			{
				SingleWord v_sw=(SingleWord)dic.Value;
				al.Add(v_sw);
			}
			// Lists of one or two entries are left in table order.
			if(al.Count>2)
			{
				IComparer ic=new CompareReverse();
				al.Sort(ic);
			}
			// The token stream built during the scan is discarded here: the result is rebuilt from
			// htHashes alone, so only three- and two-character dictionary words can appear in it.
			outString.Remove(0,outString.Length);// 清0
			// n walks the sorted list and i counts words written. Only words with Freq > 0, seen
			// at least twice, are written, space-separated, up to 100; a word found three times
			// has Freq 2 and comes before one found twice.
			for(int i=0,n=0;n<al.Count && i<MAX_KEYWORDS;n++)// 关键词生成, MAX_KEYWORDS为提取关键词上限
			{
				SingleWord v_sw=(SingleWord)al[n];
				if(v_sw.Freq>0 && (v_sw.Name.Length>1))
				{
					outString.Append(v_sw.Name+" ");
					i++;
				}
			}
			htHashes.Clear();
			GC.SuppressFinalize(htHashes);
			GC.Collect();
			return outString.ToString();
		}

		/// <summary>
		/// 只处理title/author/desc/keyword之类的串的分词，便于程序搜索
		/// </summary>
		/// <param name="v">待分词的文本</param>
		/// <returns>基于标准词汇表的汉字词语和英文单词关键词列表</returns>
		public static string PureKeywords(string v)
		{
			if(hWords.Count==0)
				Initialize();

			Hashtable ht=new Hashtable();//待处理词汇表
			int n=0;// 当前以识别的关键词数量

			// 汉字处理    （不再判断单词长度应该大于1）
			string x1=PureChinese(v);//抽取中文字符
			int l1=x1.Length;
			int j=0;n=0;
			// Greedy longest-match walk: at position j a three-character slice is tried while at
			// least three characters remain, then a two-character slice while two remain, then a
			// single character. A slice already recorded, blocked or in the dictionary moves j
			// past the whole slice.
			while(j<l1)
			{
				string tword="";
				if(j<l1-2)
				{
					tword=x1.Substring(j,3);
					// ht is checked before the filter and dictionary, so a recorded word is
					// counted again without another lookup.
					if(ht[tword]!=null)
					{
						SingleWord sw2=(SingleWord)ht[tword];
						sw2.Freq=sw2.Freq+1;
						j=j+tword.Length;
						continue;
					}
					if(hFilter[tword]!=null)//在过滤表中
					{
						j=j+tword.Length;
						continue;
					}
					if(hWords[tword]!=null)//词典库中
					{
						SingleWord sw=new SingleWord();
						sw.Name=tword;
						ht.Add(tword,sw);
						j=j+tword.Length;
						n++;
						continue;
					}
				}
				if(j<l1-1)
				{
					tword=x1.Substring(j,2);
					if(ht[tword]!=null)
					{
						SingleWord sw2=(SingleWord)ht[tword];
						sw2.Freq=sw2.Freq+1;
						j=j+tword.Length;
						continue;
					}
					if(hFilter[tword]!=null)//在过滤表中
					{
						j=j+tword.Length;
						continue;
					}
					if(hWords[tword]!=null)//词典库中
					{
						SingleWord sw=new SingleWord();
						sw.Name=tword;
						ht.Add(tword,sw);
						j=j+tword.Length;
						n++;
						continue;
					}
				}
				// Single characters are recorded once and never counted again, and both output
				// loops require Name.Length > 1, so they never reach the result.
				tword=x1.Substring(j,1);//对汉字碎片处理
				if(!cfilter.Contains(tword) && ht[tword]==null)
				{
					SingleWord sw=new SingleWord();
					sw.Name=tword;
					ht.Add(tword,sw);
					n++;
				}
				j=j+tword.Length;
			}
			// 英文处理（只对3以上字母的单词或词组统计）
			n=0;
			string x2=PureEnglish(v).ToLower();//抽取英文字符
			string[] sa2=x2.Split(' ');
			foreach(string s in sa2)
			{
				string s2=s.Trim();
				// English words need 3 to 15 letters and must not be in efilter; they share ht
				// with the Chinese words, so frequencies are ranked across both.
				if(!efilter.Contains(" "+s+" ") && s2!="" && s2.Length>2 && s2.Length<MAX_ENGLISH_WORD_LENGTH)
				{
					if(ht[s2]==null)
					{
						SingleWord sw=new SingleWord();
						sw.Name=s2;
						ht.Add(s2,sw);
					}
					else
					{
						SingleWord sw2=(SingleWord)ht[s2];
						sw2.Freq=sw2.Freq+1;
					}
				}
			}
			// 按照字符串出现频率降幂排序
			ArrayList al=new ArrayList();
			IDictionaryEnumerator dic=ht.GetEnumerator();
			while(dic.MoveNext())
			{
				SingleWord v_sw=(SingleWord)dic.Value;
				al.Add(v_sw);
			}
			IComparer ic=new CompareReverse();
			// Sorting puts the highest Freq first; entries with equal Freq have no defined order,
			// since ArrayList.Sort is not stable.
			al.Sort(ic);
			StringBuilder result=new StringBuilder();
			n=0;
			// Words seen more than once are written first in frequency order, then words seen once
			// fill up to the 100-word cap. Example: "report report sales" gives report Freq 1 and
			// sales Freq 0, producing "report_sales_".
			for(int i=0;i<al.Count && n<MAX_KEYWORDS;i++)// 关键词生成，MAX_KEYWORDS为提取关键词上限
			{
				SingleWord v_sw=(SingleWord)al[i];
				if(v_sw.Freq>0 && (v_sw.Name.Length>1))
				{
					result.Append(v_sw.Name+"_");
					n++;
				}
			}
			if(n<MAX_KEYWORDS)
			{
				for(int i=0;i<al.Count && n<MAX_KEYWORDS;i++)// 关键词生成，MAX_KEYWORDS为提取关键词上限
				{
					SingleWord v_sw=(SingleWord)al[i];
					if(v_sw.Freq==0 && v_sw.Name.Length>1)
					{
						result.Append(v_sw.Name+"_");
						n++;
					}
				}
			}
			
			ht.Clear();
			GC.SuppressFinalize(ht);
			GC.Collect();
			// Trim removes only whitespace, so a non-empty result keeps its trailing '_'; "*"
			// marks text that yielded no keyword.
			if(n>0)
				return result.ToString().Trim();//中间用下划线_分割
			else
				return "*";
		}
	}

	/// <summary>
	/// Freq counts repeats after the first sighting: 0 means the word was seen once.
	/// </summary>
	public class SingleWord
	{
		public string Name="";
		public int Freq=0;

		public SingleWord()
		{
		}
	}

	public class CompareReverse : IComparer 
	{
		/// <summary>
		/// Orders by descending Freq: -1 when x is more frequent puts x before y.
		/// </summary>
		int IComparer.Compare( Object x, Object y )  
		{
			SingleWord v_x=(SingleWord)x;
			SingleWord v_y=(SingleWord)y;
			if(v_x.Freq>v_y.Freq) 
				return -1;
			if(v_x.Freq==v_y.Freq) 
				return 0;
			return 1;
		}
	} 
}
