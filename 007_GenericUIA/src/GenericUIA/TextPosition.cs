/*
 * Holds the text of a navigator's current element and a character offset into it, and answers
 * word, character and line queries at that offset. Reset reads and normalizes the element's text,
 * sets the offset to 0 and splits the text into word tokens with inclusive start and end offsets.
 * The word properties read that token list. CurrentWord, CurrentLine and CurrentChar also record
 * OffsetInUnit as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UIAConstants;
using UIAExtensions;

namespace GenericUIA
{
	public class TextPosition
	{
		/// <summary>
		/// Single-use tokenizer: its list and position counter persist, so a second Parse call
		/// would append to the first result. Reset creates a fresh instance each time.
		/// </summary>
		protected class WordParser
		{
			/// <summary>
			/// Offsets are inclusive. For example, "Hi, you\r" gives "Hi" (0,1), "," (2,2), "you"
			/// (4,6) and "\r" (7,7). With onlyOnWhitespace set, "Hi," (0,2) is a single token.
			/// </summary>
			public List<KeyValuePair<WordOffsets, string>> Parse(string text, bool onlyOnWhitespace = false)
			{
				m_onlySplitOnWhitespace = onlyOnWhitespace;
				for (int i = 0; i < text.Length; i++)
				{
					m_ch = text[i];
					ProcessOneCharacter();
				}

				SaveLeftoverWord();

				return m_words;
			}

			private void SaveLeftoverWord()
			{
				if (!string.IsNullOrEmpty(m_word))
					AddCollectedChars();
			}

			private void ProcessOneCharacter()
			{
				if (char.IsWhiteSpace(m_ch))
					ProcessWhitespace();
				else if (!m_onlySplitOnWhitespace && (char.IsPunctuation(m_ch) || char.IsSymbol(m_ch)))
					CollectPunctuation();
				else
					CollectText();
				m_position++;
			}

			/// <summary>
			/// Whitespace ends the pending token and is otherwise dropped. The exceptions are '\r'
			/// and '\v', which are kept as one-character tokens; '\n' is not a terminator here.
			/// </summary>
			private void ProcessWhitespace()
			{
				if (m_offsets.IsValid())
					AddCollectedChars();
				if (IsLineTerminator(m_ch))
				{
					m_offsets.Set(m_position,m_position);
					m_word = m_ch.ToString();
					AddCollectedChars();
				}
			}

			private void CollectPunctuation()
			{
				// A switch from letters to punctuation closes the pending token, so runs of the
				// same class stay together.
				if (!m_collectPunc && m_offsets.IsValid())
					AddCollectedChars();
				m_collectPunc = true;

				if (m_offsets.IsUnstarted()) 
					m_offsets.startOffset = m_position;
				m_offsets.endOffset = m_position;
				m_word = $"{m_word}{m_ch}";
			}

			private void CollectText()
			{
				if (m_collectPunc && m_offsets.IsValid())
					AddCollectedChars();
				m_collectPunc = false;

				if (m_offsets.IsUnstarted()) 
					m_offsets.startOffset = m_position;
				m_offsets.endOffset = m_position;
				m_word = $"{m_word}{m_ch}";
			}

			private void AddCollectedChars()
			{
				// WordOffsets is a struct, so the list gets a copy and the Reset below does not
				// alter the stored entry.
				m_words.Add(new KeyValuePair<WordOffsets, string>(m_offsets, m_word));

				m_offsets.Reset();
				m_word = "";
			}


			private List<KeyValuePair<WordOffsets, string>> m_words = new List<KeyValuePair<WordOffsets, string>>();
			private WordOffsets	m_offsets = new WordOffsets(-1, -1);
			private int m_position;
			private char m_ch;
			private string m_word = "";
			private bool m_collectPunc;
			private bool m_onlySplitOnWhitespace;
		}

		public struct WordOffsets
		{
			public int startOffset;
			public int endOffset;

			internal WordOffsets(int start = -1, int end = -1)
			{
				startOffset = start;
				endOffset = end;
			}

			internal void Set(int start, int end)
			{
				startOffset = start;
				endOffset = end;
			}

			public void Reset()
			{
				Set(-1,-1);
			}

			public bool IsValid()
			{
				return startOffset != -1 && endOffset != -1;
			}

			public bool IsUnstarted()
			{
				return startOffset == -1;
			}
		}

		private void GetTextForElement()
		{
			m_hasValuePattern = false;
			m_elementText = string.Empty;
			if (m_container == null)
				return;
			var element = m_container.ElementNavigator.Element;
			if (element == null)
				return;
			m_hasValuePattern = element.IsValuePatternAvailable();

			var containerStatus = m_container.ElementNavigator.GetContainerStatusForElement(element);
			int containerLevel = 0;
			if (containerStatus != ContainerStatus.NoContainer)
				containerLevel = m_container.ElementNavigator.GetContainerNestingLevel(element);
			var text = UIAElementUtilities.GetElementText(element, containerStatus, containerLevel) ?? string.Empty;

            // trim sequences of spaces or tabs to single space
            text = Regex.Replace( text, @"[ \t]+", " " );

            // trim leading and trailing spaces arround explicit way to say 'next/previous line'
            text = Regex.Replace(text, @" *\r *", "\r" );

            // trim leading and trailing spaces arround explicit way to say 'next/previous paragraph'
            text = Regex.Replace(text, @" *\v *", "\v" );

            // The normalization above collapses, then trims: "a  \t b \r c" becomes "a b \r c" and
            // then "a b\rc".
            m_elementText = text;
		}


		public TextPosition()
		{
		}

		public TextPosition(Position container)
		{
			m_container = container;
		}

		public static bool IsLineTerminator(char ch)
		{
			// 0xB is '\v'.
			return ch == '\r' || ch == (char)0xB;
		}

		public static bool IsLineTerminator(string str)
		{
			return str?.Length == 1 && IsLineTerminator(str[0]);
		}

		public static string MakeTerminatorSpeakable(string terminator)
		{
			switch (terminator)
			{
				case "\r": return "\n";
				case "\v": return "\v";
			}
			return terminator;
		}

		public void Reset()
		{
			GetTextForElement();
			Offset = 0;
			// Punctuation is split from words only when the element exposes the Value pattern;
			// otherwise tokens split on whitespace only.
			m_words = new WordParser().Parse(m_elementText, !m_hasValuePattern);
		}

		/// <summary>
		/// Not clamped; LineFromBeginning and LineToEnd throw if Offset falls outside
		/// 0..TextLength.
		/// </summary>
		public int Offset
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		public string LineFromBeginning
		{
			get
			{
				return m_elementText.Substring(0, Offset);
			}
		}

		public string LineToEnd
		{
			get
			{
				return m_elementText.Substring(Offset);
			}
		}

		public int TextLength
		{
			get { return m_elementText.Length; }
		}

		public int NextWordPos
		{
			get
			{
				// Tokens are stored in ascending offset order, so the first start after Offset is
				// the next word, and -1 means there is none. With the "Hi, you\r" tokens and
				// Offset 4, NextWordPos is 7 and PreviousWordPos is 2.
				for (int i = 0; i < m_words.Count; i++)
				{
					var word = m_words[i];
					if (word.Key.startOffset > Offset)
						return word.Key.startOffset;
				}
				return -1;
			}
		}

		public int PreviousWordPos
		{
			get
			{
				for (int i = m_words.Count - 1; i >= 0; i--)
				{
					var word = m_words[i];
					if (word.Key.endOffset < Offset)
						return word.Key.startOffset;
				}

				return -1;
			}
		}

		public string CurrentWord
		{
			get 
			{
				// At a whitespace character this returns that character, with a terminator made
				// speakable. Past the end it returns an empty string.
				var ch = Offset >= m_elementText.Length ? null : m_elementText.Substring(Offset,1);
				if (string.IsNullOrWhiteSpace(ch))
				{
					m_offsetInUnit = 0;
					if (IsLineTerminator(ch))
					    ch = MakeTerminatorSpeakable(ch);
					return ch ?? string.Empty;
				}

				// Inside a token, OffsetInUnit becomes the distance into it, so Offset 5 in "you"
				// (4,6) gives 1.
				foreach (var word in m_words)
				{
					if (word.Key.startOffset <= Offset && word.Key.endOffset >= Offset)
					{
						m_offsetInUnit = Offset - word.Key.startOffset;
						return word.Value;
					}
				}
				return "";
			}
		}

		public string CurrentLine
		{
			get
			{
				// The whole element text is treated as the line, so OffsetInUnit equals Offset.
				m_offsetInUnit = Offset;
				return m_elementText;
			}
		}

		public string CurrentChar
		{
			get
			{
                // A no-break space is returned when Offset is at or past the end.
                string ch = "\xA0";
				if (Offset < m_elementText.Length)
				{
					ch = m_elementText.Substring(Offset, 1);
					if (IsLineTerminator(ch))
						ch = MakeTerminatorSpeakable(ch) ?? ch;
				}
				m_offsetInUnit = 0;
				return ch;
				}
		}

		/// <summary>
		/// Set by the most recent read of CurrentWord, CurrentLine or CurrentChar, so read it after
		/// one of those.
		/// </summary>
		public int OffsetInUnit
		{
			get { return m_offsetInUnit; }
		}

		private Position m_container;
		private int m_offsetInUnit;
		private int m_offset;
		private List<KeyValuePair<WordOffsets, string>> m_words = new List<KeyValuePair<WordOffsets, string>>();
		private bool m_hasValuePattern;
		private string m_elementText = string.Empty;
	}
}
