using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
	/// <summary>
	/// Primitive textbox, has no scrollability and trimming is finicky.
	/// </summary>
	public sealed class TextBoxMultiLine : ITextRenderer
	{
		/// <summary>
		/// Clamped to zero or more, so an oversized word can never fit and is split on every pass.
		/// </summary>
		private float mWidth;
		private int mMaxLines;
		private SpriteFont mFont;
		private Color mFontColor;

		//handy work
		private List<float> mCharacterWidths;
		private List<float> mWordWidths;
		private List<string> mWords;

		public TextBoxMultiLine(SpriteFont font, Color color, float width, int maxLines)
		{
			mFont = font;
			mFontColor = color;
			mWidth = MathHelper.Clamp(width, 0.0f, float.MaxValue);
			mMaxLines = maxLines;
		}

		public Color Color
		{
			get { return mFontColor; }
			set { mFontColor = value; }
		}
		public float Width
		{
			get { return mWidth; }
			set { mWidth = MathHelper.Clamp(value, 0.0f, float.MaxValue); }
		}

		public void GetCharacterWidths(string text)
		{
			mCharacterWidths = new List<float>(text.Length);
			for (int i = 0; i < text.Length; i++) //for each character
			{
				mCharacterWidths.Add(mFont.MeasureString(text[i].ToString()).X);
			}
		}

		public void GetWords(string text)
		{
			// Splitting on single spaces keeps empty entries for consecutive spaces, so the
			// spacing survives when words are joined again.
			mWords = new List<string>(text.Split(' '));

			mWordWidths = new List<float>(mWords.Count);
			for (int i = 0; i < mWords.Count; i++) //for each word
			{
				mWordWidths.Add(mFont.MeasureString(mWords[i]).X);
			}
		}

		/// <summary>
		/// Rebuilds the text unchanged and returns its total width as the cursor position. It also
		/// draws each word and its measured width at a fixed screen position.
		/// </summary>
		public string TrimToWindow(string text, out float outCursorPos, out int outCursorLine, SpriteBatch spriteBatch) //return value is what to draw
		{
			StringBuilder sb = new StringBuilder();

			GetWords(text); //sets mWords and mWordWidths
			GetCharacterWidths(text); //sets mCharacterWidths

			outCursorPos = 0.0f;
			outCursorLine = 0;

			float spaceWidth = mFont.MeasureString(" ").X;

			float totalWidth = 0.0f;
			for (int i = 0; i < mWords.Count; i++)
			{
				spriteBatch.DrawString(mFont, i + " [" + mWords[i] + "] [" + mWordWidths[i] + "]", new Vector2(50, 50 + (mFont.MeasureString("H").Y-7.0f)*i), mFontColor);

				sb.Append(mWords[i]); //add it to the total
				
				//if this word has a newline in it, reset outputted cursor position
				if (mWords[i].Contains("\n") == true)
				{
					outCursorPos = 0.0f;
					// A word holding n newlines splits into n+1 parts, so the line count rises by
					// n.
					outCursorLine += mWords[i].Split('\n').Length-1;
				}

				totalWidth += mWordWidths[i];

				if (i != mWords.Count-1) //NOT the last word, add white space
				{
					sb.Append(" ");
					totalWidth += spaceWidth;
				}
			}
			//if last iter is empty, add extra space
			if (string.Compare(mWords[mWords.Count - 1], " ") == 0)
			{
				sb.Append(" ");
				totalWidth += spaceWidth;
			}

			outCursorPos = totalWidth;

			return sb.ToString();
		}
		
		/// <summary>
		/// Inserts newlines where words would pass mWidth and records their indexes so cursor
		/// placement can skip them. cursorChar is not read.
		/// </summary>
		private string TrimToWindow(string text, int cursorChar, out List<int> ignoreChars)
		{
			string retVal = string.Empty;
			string ignoreInsert = string.Empty;

			//split text into words
			string[] words = text.Split(' ');
			ignoreChars = new List<int>(); //chars are filtered out and replaced with new lines entirely

			foreach (string word in words)
			{
				// Measures the current line plus this word without the separating space, so a line
				// can end slightly wider than mWidth.
				if (mFont.MeasureString(retVal + word).X > mWidth) //word is not visible
				{
					ignoreInsert += retVal; //dump the big one together

					//include this point of cutoff, but only if it wasn't at the beginning of an ignoreInsert
					if (string.IsNullOrEmpty(ignoreInsert) == false)
					{
						ignoreInsert += '\n'; //set pattern
						ignoreChars.Add(ignoreInsert.Length);
					}

					// The finished line has already moved into ignoreInsert, so retVal restarts as
					// the new current line.
					retVal = string.Empty; //throw it out to keep char indexing consistent
				}

				//if the word itself is too long, cut it off somewhere
				string wordToAdd = string.Empty;
				if (mFont.MeasureString(word).X > mWidth)
				{
					StringBuilder sb = new StringBuilder();
					StringBuilder revSB = new StringBuilder(word);
					// The counter stops after 100 passes even if the word still does not fit, for
					// example when a single character is wider than mWidth.
					for (int i = 0; mFont.MeasureString(revSB.ToString()).X > mWidth && i < 100; i++) //as long as it is too big OR nothing has changed
					{
						float width = 0.0f;
						while (revSB.Length > 0)
						{
							float curWidth = mFont.MeasureString(revSB[0].ToString()).X;
							width += curWidth;

							//add to return string, remove from the copy string
							if (width > mWidth) //if it's too much already
							{
								sb.Append('\n');

								//add this cursor to the ignore list
								ignoreChars.Add((ignoreInsert + retVal + sb).Length - 1);
								break;
							}
							else
							{
								sb.Append(revSB[0]);
								revSB.Remove(0, 1);
							}
						}
					}

					//whatever is left over in the revSB, but add it here because they are massive words
					sb.Append(revSB);

					wordToAdd = sb.ToString();
				}
				else //word is OK by itself
				{
					wordToAdd = word;
				}


				//add word separated by spaces for trimming
				retVal += wordToAdd + ' ';
			}

			return ignoreInsert + retVal;
		}

		//------------------------------------------------------------------------------------------------------
		//draw only what can fit on one line, return what was actually drawn
		public Rectangle Draw(SpriteBatch spriteBatch, string text, Vector2 pos, int cursorPos = 0, string cursorString = "")
		{
			List<int> ignoreFromCursorList;
			string drawText = TrimToWindow(text, cursorPos, out ignoreFromCursorList);
			// Trimming can only shorten the text; the length difference below decides whether to
			// show an ellipsis.
			string results = Utility.TrimToMaxLines(drawText, mMaxLines);

			// Inserted newlines and the trailing space make the result longer than the input, so
			// this is positive only when lines were dropped.
			int delta = text.Length - results.Length;
			if (delta > 0) //if it was trimmed for length
			{
				// Replaces the last three characters and assumes the result has at least three; a
				// shorter result would make Substring throw.
				results = results.Substring(0, results.Length - 3);
				results += "...";
			}

			spriteBatch.DrawString(mFont, results, pos, mFontColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
			spriteBatch.DrawString(mFont, cursorString, pos + Utility.GetCharacterPosition(mFont, results, cursorPos, ignoreFromCursorList), mFontColor);

			//return the amount of text actually drawn
			Vector2 dims = mFont.MeasureString(results);
			return new Rectangle((int)pos.X, (int)pos.Y, (int)dims.X, (int)dims.Y);
		}

		public Rectangle GetDims(string text, Vector2 pos)
		{
			List<int> ignoreFromCursorList;
			// The cursor position does not affect the layout, so 0 is passed and the ignore list
			// is discarded.
			string drawText = TrimToWindow(text, 0, out ignoreFromCursorList);
			Vector2 retVal = mFont.MeasureString(drawText);

			return new Rectangle((int)pos.X, (int)pos.Y, (int)retVal.X, (int)retVal.Y);
		}

	}
}
