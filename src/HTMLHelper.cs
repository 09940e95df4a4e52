/*
 * Scrapes HTML pages in two independent ways: ParseTable finds a table by id with plain string
 * searches and returns its cell text, while ConvertHTML builds a tree of HTMLTag nodes by feeding
 * the page one character at a time. In the tree builder, each HTMLTag owns a chain of
 * HTMLProcessor objects that recognise text runs, tags, comments and quoted strings; a finished
 * processor's result becomes a child of the current tag. Each Process call returns the object that
 * must receive the next character, so callers always keep and reuse that return value. POST and
 * Download fetch pages through WebClient and turn the bytes into a string with Convert.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Net;

namespace HQ
{
	public class HTMLHelper
	{

    /// <summary>
    /// Demo chain: posts a search form, cuts the first details link out of the reply and parses the
    /// named table on the linked page; the parsed rows are not used afterwards.
    /// </summary>
    public static void Test()
		{
			NameValueCollection nvc = new NameValueCollection();
			nvc.Add("cmdSearch", "Search");
			nvc.Add("txtSSN", "123-45-6789");
			nvc.Add("txtLName", "");
			nvc.Add("txtFName", "");
			nvc.Add("txtDOB", "");
			nvc.Add("txtState", "");
			nvc.Add("txtZip", "");
			nvc.Add("__VIEWSTATE", "dDwyODA4Mzg0ODI7dDw7bDxpPDE+Oz47bDx0PDtsPGk8Nj47PjtsPHQ8O2w8aTwyPjs+O2w8dDxAMDw7Ozs7Ozs7Ozs7Pjs7Pjs+Pjs+Pjs+Pjs+q1gOu/WykMXpIDD/fPpS1x0y5Aw=");
			
			WebClient wc = new WebClient();
			
			string result = POST(wc, nvc, "http://www.txdps.state.tx.us/psb/individual/individual_search.aspx");
			
			// The link runs from the start of "individual_details.aspx?id=" up to the next single
			// quote, so the page is expected to quote its hrefs with apostrophes.
			int index = result.IndexOf("individual_details.aspx?id=");
			int end = result.IndexOf("'", index);
			string link = result.Substring(index, end - index);
			
			string[][] values;
			ParseTable(Download("http://www.txdps.state.tx.us/psb/individual/" + link), "dgLicenseDetails", out values);
		}

		/// <summary>
		/// Returns false with outRows null when no matching table exists; otherwise true, with one
		/// string array per row holding each cell's text.
		/// </summary>
		public static bool ParseTable(string inPage, string inTableID, out string[][] outRows)
		{
			int start = 0;
			outRows = null;
			int end;
			while (true)
			{
				start = inPage.IndexOf("<table ", start);
				if (start == -1) return false;
				end = inPage.IndexOf(">", start);
				if (end == -1) end = inPage.Length;
				// The id must appear inside the opening tag, written with double quotes; otherwise
				// the search resumes after that tag's '>'.
				if (inPage.IndexOf("id=\"" + inTableID + "\"", start, end - start) != -1)
					break;
				start = end;
			}
			start = end + 1;
			// The first "</table>" after the opening tag bounds the search, so rows of a nested
			// table are not kept apart from the outer table's rows.
			end = inPage.IndexOf("</table>", start);

			ArrayList rows = new ArrayList();
			int rowCount = 0;
			int at = start;
			while (true)
			{
				// The search looks for "<tr " followed by a space, so a bare "<tr>" is not counted
				// as a row.
				at = inPage.IndexOf("<tr ", at);
				if (at == -1 || at >= end) break;
				ArrayList vals = new ArrayList();
				rows.Add(vals);
				at = inPage.IndexOf(">", at) + 1;
				int rend = inPage.IndexOf("</tr>", at);

				int cell = at;
				while (true)
				{
					cell = inPage.IndexOf("<td", cell);
					if (cell == -1 || cell >= rend) break;
					// Adding 4 skips "<td" plus one more character, which lands just past the '>'
					// of a plain "<td>".
					cell += 4;
					int cellEnd = inPage.IndexOf("</td>", cell);
					string cellData = inPage.Substring(cell, cellEnd - cell).Trim();
					string realData = cellData;
					if (cellData.IndexOf("<") != -1)
					{
						char[] ch = new char[cellData.Length];
						int ind = 0;
						int add = 0;
						// Characters are kept only while the '<'/'>' depth is zero, so
						// "<b>Active</b>" becomes "Active".
						for (int i = 0; i < cellData.Length; i++)
						{
							if (cellData[i] == '<') add++;
							else if (cellData[i] == '>') add--;
							else if (add == 0) ch[ind++] = cellData[i];
						}
						realData = new string(ch, 0, ind);
						// Only "&nbsp" is replaced, which leaves any trailing ';' in place, and
						// only cells that contained a tag get this replacement.
						realData = realData.Replace("&nbsp", " ");
					}
					vals.Add(realData);
				}
				rowCount++;
			}
			outRows = new string[rows.Count][];
			for (int i = 0; i < rows.Count; i++)
			{
				ArrayList vals = (ArrayList)rows[i];
				outRows[i] = new string[vals.Count];
				for (int j = 0; j < vals.Count; j++)
					outRows[i][j] = (string)vals[j];
			}
			return true;
		}

		/// <summary>
		/// Each byte becomes the char with the same numeric value, one char per byte; no text
		/// encoding is applied.
		/// </summary>
		public static string Convert(byte[] inBytes)
		{
			char[] result = new char[inBytes.Length];
			for (int i = 0; i < inBytes.Length; i++) result[i] = (char)inBytes[i];
			return new string(result);
		}

		public static string POST(WebClient inWC, NameValueCollection inNVC, string inURL)
		{
			byte[] resultBytes = inWC.UploadValues(inURL, "POST", inNVC);
			return Convert(resultBytes);
		}

		public static string Download(string inURL)
		{
			WebClient wc = new WebClient();
			return Convert(wc.DownloadData(inURL));
		}

		/// <summary>
		/// The root DefaultTag is returned; the loop's current tag moves deeper when a
		/// non-standalone tag opens and back up when a matching close tag arrives.
		/// </summary>
		public static HTMLTag ConvertHTML(string inHTML)
		{
			HTMLTag html = new DefaultTag();
			HTMLTag process = html;
			for (int i = 0; i < inHTML.Length; i++)
			{
				process = process.Process(inHTML[i]);
			}
			return html;
		}

		#region Processors

		/// <summary>
		/// Base of the character processors; mPrev is the processor that gets control back once
		/// this one ends.
		/// </summary>
		public class HTMLProcessor
		{
			protected bool mComplete;
			protected HTMLProcessor mPrev;
			protected string mResult = "";
			
			protected HTMLProcessor(HTMLProcessor inPrev)
			{
				mPrev = inPrev;
			}
			
			public virtual HTMLProcessor Process(char c)
			{
				return mPrev;
			}

			public virtual void Insert(string s)
			{
				mResult += s;
			}

			public bool Complete
			{
				get
				{
					return mComplete;
				}
			}
			
			public string Result
			{
				get
				{
					return mResult;
				}
				set
				{
					mResult = value;
				}
			}
			
			/// <summary>
			/// Only the completion flag and text are cleared; mPrev and any subclass flags stay as
			/// they are.
			/// </summary>
			public void Reset()
			{
				mComplete = false;
				mResult = "";
			}
			
			/// <summary>
			/// With inAllowQuotes true, quotes are ordinary characters; with it false, a quote
			/// starts a string processor. A '&lt;' always starts a tag processor.
			/// </summary>
			public static HTMLProcessor CreateProcessor(HTMLProcessor inPrev, char c, bool inAllowQuotes)
			{
				if (!inAllowQuotes && (c == '"' || c == '\'')) return new HTMLStringProcessor(inPrev, c);
				if (c == '<') return new HTMLTagProcessor(inPrev, c);
				return null;
			}
		}

		public class HTMLDataProcessor : HTMLProcessor
		{
			public HTMLDataProcessor(HTMLProcessor inPrev)
				: base(inPrev)
			{
			}

			public HTMLDataProcessor(HTMLProcessor inPrev, char c)
				: base(inPrev)
			{
				Process(c);
			}

			public override HTMLProcessor Process(char c)
			{
				HTMLProcessor create = CreateProcessor(this, c, true);
				if (create != null)
				{
					// Text is reported complete only if something was collected, so empty runs
					// between tags add no element.
					mComplete = mResult.Length > 0;
					return create;
				}
				// Carriage returns, newlines and tabs are dropped, but spaces are kept.
				if (c == '\r' || c == '\n' || c == '\t') return this;
				mResult += c;
				return this;
			}
		}

		public class HTMLTagProcessor : HTMLProcessor
		{
			bool mIDComplete;

			public HTMLTagProcessor(HTMLProcessor inPrev)
				: base(inPrev)
			{
			}
			
			public HTMLTagProcessor(HTMLProcessor inPrev, char c)
				: base(inPrev)
			{
				Process(c);
			}
			
			public override HTMLProcessor Process(char c)
			{
				// The opening '<' must not spawn another tag processor, so it skips
				// CreateProcessor.
				if (c != '<')
				{
					HTMLProcessor create = CreateProcessor(this, c, false);
					if (create != null) return create;
				}

				bool isWhitespace = Char.IsWhiteSpace(c);
				// Spaces are appended but other whitespace is not, so a line break inside a tag
				// leaves no trace in the result.
				if (c == ' ' || !isWhitespace) mResult += c;

				HTMLProcessor ur = this;
				// At the first whitespace the prefix is checked once; "<!-- x" or "<? x" hands the
				// text so far to a comment processor, which then reads up to its own closing
				// marker.
				if (!mIDComplete && isWhitespace)
				{
					mIDComplete = true;
					if (String.Compare("<?", 0, mResult, 0, 2, true) == 0 || 
						String.Compare("<!--", 0, mResult, 0, 4, true) == 0)
						ur = new HTMLCommentProcessor(mPrev, mResult);
				}
				else if (c == '>')
				{
					mComplete = true;
					return mPrev;
				}
				return ur;
			}
		}

		public class HTMLCommentProcessor : HTMLTagProcessor
		{
			bool mQuestionMark;

			public HTMLCommentProcessor(HTMLProcessor inPrev, string inPrefix)
				: base(inPrev)
			{
				mResult = inPrefix;
				mQuestionMark = String.Compare("<?", 0, mResult, 0, 2, true) == 0;
			}

			public override HTMLProcessor Process(char c)
			{
				mResult += c;
				if (c == '>')
				{
					bool complete = false;
					// A "<?" block ends only at "?>", any other comment only at "-->"; a lone '>'
					// inside the comment is kept as text.
					if (mQuestionMark && String.Compare("?>", 0, mResult, mResult.Length - 2, 2, true) == 0)
						complete = true;
					if (!mQuestionMark && String.Compare("-->", 0, mResult, mResult.Length - 3, 3, true) == 0)
						complete = true;

					if (complete)
					{
						mComplete = true;
						return mPrev;
					}
				}

				return this;
			}
		}

		public class HTMLStringProcessor : HTMLProcessor
		{
			bool mSingleQuote;

			public HTMLStringProcessor(HTMLProcessor inPrev, char inQuote)
				: base(inPrev)
			{
				mSingleQuote = inQuote == '\'';
				mResult = new string(inQuote, 1);
			}

			public override HTMLProcessor Process(char c)
			{
				mResult += c;
				bool done = false;
				if (c == '\'' && mSingleQuote) done = true;
				if (c == '"' && !mSingleQuote) done = true;

				if (done)
				{
					// The whole quoted string, quotes included, is appended to the enclosing tag's
					// text, so a '>' inside an attribute value does not end the tag.
					if (mPrev != null) mPrev.Insert(mResult);
					return mPrev;
				}
				return this;
			}
		}

		#endregion

		#region Tags

		/// <summary>
		/// Tree node; Elements mixes strings (text runs) and HTMLTag children, in document order.
		/// </summary>
		public class HTMLTag
		{
			protected string mTag;
			protected string mTagData;
			protected HTMLProcessor mProcessor;
			protected HTMLTag mPrevTag;
			protected ArrayList mSubElements = new ArrayList();
			
			protected HTMLTag(HTMLTag inPrevTag, string inTagData)
			{
				mPrevTag = inPrevTag;
				mTagData = inTagData;
				mTag = ParseTag(inTagData);
				mProcessor = new HTMLDataProcessor(null);
			}

			/// <summary>
			/// Returns the name up to the first whitespace or '&gt;', dropping a leading '&lt;':
			/// "&lt;table id=x&gt;" gives "table" and "&lt;/td&gt;" gives "/td".
			/// </summary>
			public static string ParseTag(string inTagData)
			{
				string tag = "";
				if (inTagData.Length > 0)
				{
					int start = inTagData[0] == '<' ? 1 : 0;
					int end = start;
					for (; end < inTagData.Length; end++)
					{
						char c = inTagData[end];
						if (Char.IsWhiteSpace(c) || c == '>') break;
					}
					tag = inTagData.Substring(start, end - start);
				}
				return tag;
			}
			
			public string Tag
			{
				get
				{
					return mTag;
				}
			}
			
			public string TagData
			{
				get
				{
					return mTagData;
				}
			}
			
			public ArrayList Elements
			{
				get
				{
					return mSubElements;
				}
			}
			
			public virtual bool Terminator()
			{
				return false;
			}

			protected bool IsTerminator(string inTag)
			{
				if (inTag == null) return false;
				return inTag.StartsWith("/");
			}
			
			/// <summary>
			/// Matches case-insensitively on the first characters of the name, so "!DOCTYPE" and
			/// "!--" count as standalone and are never descended into.
			/// </summary>
			public virtual bool Standalone()
			{
				string[] notnecessary = new string[] { "!", "meta", "input", "link", "img", "hr", "br" };
				for (int i = 0; i < notnecessary.Length; i++)
				{
					string s = notnecessary[i];
					if (String.Compare(mTag, 0, s, 0, s.Length, true) == 0) return true;
				}
				return false;
			}
			
			internal virtual HTMLTag Process(char c)
			{
				HTMLTag ur = this;
				HTMLProcessor pProcessor = mProcessor.Process(c);
				// Complete is read on the processor that just handled the character, before
				// mProcessor is replaced by whatever that processor returned.
				if (mProcessor.Complete)
				{
					if (mProcessor is HTMLTagProcessor)
					{
						string result = ParseTag(mProcessor.Result);
						if (IsTerminator(result))
						{
							HTMLTag fireWithFire = this;
							// Walks up the parent chain, skipping terminator tags, until a tag
							// whose name matches the close tag without its '/'; if none matches,
							// the close tag is dropped and the current tag stays.
							while(fireWithFire != null)
							{
								if (fireWithFire.Terminator()) fireWithFire = fireWithFire.mPrevTag;
								else if (String.Compare(result, 1, fireWithFire.Tag, 0, result.Length - 1, true) == 0) break;
								else fireWithFire = fireWithFire.mPrevTag;
							}
							if (fireWithFire != null)
							{
								// The terminator is recorded as a sibling after the closed tag,
								// and its parent becomes current again.
								HTMLTag mPrev = fireWithFire.mPrevTag;
								HTMLTag end = new HTMLTerminatorTag(mPrev, mProcessor.Result);
								if (mPrev != null)
									mPrev.mSubElements.Add(end);
								ur = mPrev;
							}
						}
						else
						{
							string tagData = mProcessor.Result;
							HTMLTag tag = CreateTag(result, tagData);
							AddElement(tag);

							// A standalone tag such as br or img is added as a child but does not
							// become the current tag.
							if (!tag.Standalone()) ur = tag;
						}
					}
					else if (mProcessor is HTMLDataProcessor)
						mSubElements.Add(mProcessor.Result);
					else if (mProcessor is HTMLStringProcessor)
						mSubElements.Add(mProcessor.Result);
					// Reset lets the same data processor collect the next text run when the tag
					// processor returns control to it.
					mProcessor.Reset();
				}
				mProcessor = pProcessor;
				return ur;
			}
			
			public virtual HTMLTag CreateTag(string inTag, string inTagData)
			{
				if (String.Compare(inTag, "table", true) == 0) return new HTMLTableTag(this, inTagData);
				return new HTMLTag(this, inTagData);
			}
			
			public virtual void AddElement(HTMLTag inTag)
			{
				mSubElements.Add(inTag);
			}
		}
		
		public class HTMLTableTag : HTMLTag
		{
			string mID = "";

			/// <summary>
			/// For &lt;table id="grid" border=1&gt;, the first quote moves start past it, the
			/// second sets end before it, so mID is "grid".
			/// </summary>
			public HTMLTableTag(HTMLTag inPrevTag, string inTagData)
				: base(inPrevTag, inTagData)
			{
				int index = inTagData.IndexOf("id=");
				if (index >= 0)
				{
					int start = index + 3, end = start;
					bool quotePassed = false;
					for (index = start; index < inTagData.Length; index++)
					{
						if (inTagData[index] == '"')
						{
							if (quotePassed)
							{
								end = index - 1;
								break;
							}
							quotePassed = true;
							start = end = index + 1;
						}
					}
					mID = inTagData.Substring(start, end - start + 1);
				}
			}

			public string ID
			{
				get
				{
					return mID;
				}
			}

			public string GetCell(int x, int y)
			{
				foreach (object el in Elements)
				{
					HTMLTag row = el as HTMLTag;
					if (row == null) continue;

				}
				return null;
			}

			public override void AddElement(HTMLTag inTag)
			{
				base.AddElement(inTag);
			}

			public static ArrayList ExtractTables(HTMLTag inStart, bool inSubTables)
			{
				ArrayList outTables = new ArrayList();
				ExtractTables(outTables, inStart, inSubTables);
				return outTables;
			}

			/// <summary>
			/// Depth-first walk that skips string elements and terminator tags; with inSubTables
			/// false, a found table is added but its contents are not searched.
			/// </summary>
			public static void ExtractTables(ArrayList outTables, HTMLTag inStart, bool inSubTables)
			{
				if (inStart is HTMLTableTag)
				{
					outTables.Add(inStart);
					if (!inSubTables) return;
				}

				foreach (object el in inStart.Elements)
				{
					HTMLTag tag = el as HTMLTag;
					if (tag == null || tag.Terminator()) continue;
					ExtractTables(outTables, tag, inSubTables);
				}
			}
		}
		
		/// <summary>
		/// Marks a closing tag in the tree; its Terminator returning true is what the close-tag
		/// search and ExtractTables use to pass over it.
		/// </summary>
		public class HTMLTerminatorTag : HTMLTag
		{
			public HTMLTerminatorTag(HTMLTag inPrevTag, string inTagData)
				: base(inPrevTag, inTagData)
			{
			}
			
			public override bool Terminator()
			{
				return true;
			}
		}
		
		/// <summary>
		/// Root node with empty tag data, so its tag name is "" and it has no parent.
		/// </summary>
		public class DefaultTag : HTMLTag
		{
			public DefaultTag() : base(null, "")
			{
			}
		}

		#endregion
	}
}
