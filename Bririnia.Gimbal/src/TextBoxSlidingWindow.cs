using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// Draws one line of text clipped to mWidth pixels. The visible window slides to keep the
    /// cursor near its centre, and characters fade at any clipped edge.
    /// </summary>
    public sealed class TextBoxSlidingWindow : ITextRenderer
    {
        //==========================================================================================================
        // Members
        //==========================================================================================================
        float mWidth;
        SpriteFont mFont;
        private string mStartCutoffString = "...";
        private string mEndCutoffString = "...";
        private Color mFontColor;
        /// <summary>
        /// Holds the pixel width of each character of the last text passed to GetCharacterWidths.
        /// ComputeWhichCharacterAPositionFallsOn reads these widths, so GetCharacterWidths must run
        /// first.
        /// </summary>
        private List<float> mCharacterWidths;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextBoxSlidingWindow"/> class.
        /// </summary>
        /// <param name="font">The font.</param>
        /// <param name="color">The color.</param>
        /// <param name="width">The width.</param>
        public TextBoxSlidingWindow(SpriteFont font, Color color, float width)
        {
            mFont = font;
            mFontColor = color;
            mWidth = width;
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public Color Color
        {
            get { return mFontColor; }
            set { mFontColor = value; }
        }

        /// <summary>
        /// Gets the character widths.
        /// </summary>
        /// <param name="text">The text.</param>
        public void GetCharacterWidths(string text)
        {
            mCharacterWidths = new List<float>(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                // Each character is measured on its own. Draw advances by the same
                // single-character widths, so indexes found here line up with what is drawn.
                mCharacterWidths.Add(mFont.MeasureString(text[i].ToString()).X);
            }
        }

        /// <summary>
        /// Computes the which character a position falls on.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="isCut">if set to <c>true</c> this character is 
        /// being cropped because the edge of the window falls inside
        /// the width of this character.</param>
        /// <returns></returns>
        public int ComputeWhichCharacterAPositionFallsOn(float position, out bool isCut)
        {
            // With an EPSILON of 0, every comparison below is exact.
            float EPSILON = 0f;
            float runningTotalWidth = 0;

            // if position is the start, return 0 for the index. end.
            if (position <= 0 + EPSILON)
            {
                isCut = false;
                return 0;
            }

            // else we need to compute the width of the total string
            // to see if this position is the end of the whole string
            float totalWidth = 0;
            int i;
            for (i = 0; i < mCharacterWidths.Count; i++)
            {
                totalWidth += mCharacterWidths[i];
            }
            if (position >= totalWidth - EPSILON)
            {
                isCut = false;
                // The clamp returns 0 rather than -1 when there are no characters.
                return Utility.Clamp(mCharacterWidths.Count - 1, 0, int.MaxValue);
            }

            runningTotalWidth = 0;

            // otherwise, we need to figure out if this position falls in
            // in the space of some character along the way.
            for (i = 0; i < mCharacterWidths.Count; i++)
            {
                float span_first = runningTotalWidth;
                float span_last = runningTotalWidth + mCharacterWidths[i];

                if (position >= span_first - EPSILON && position < span_last + EPSILON)
                {
                    // we have found a hit in this span, and we know the character index
                    // and whether it was cut off there.
                    isCut = true;
                    return i;
                }

                runningTotalWidth = span_last;
            }

            // we never should hit this unless the for loop above or the end checks
            // are plain wrong, which with all hand/eye checked the above for loop
            // will always return some value.
            throw new System.Exception("Should never hit this since the loop above or end checks should find the answer");
        }

        /// <summary>
        /// Chops the off the width portions of the given text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="cursorPos">The cursor pos.</param>
        /// <param name="outCursorPos">The out cursor pos.</param>
        /// <param name="clippedStart">if set to <c>true</c> [clipped start].</param>
        /// <param name="clippedEnd">if set to <c>true</c> [clipped end].</param>
        /// <returns></returns>
        public string TrimToWindow(string text, int cursorPos, out float outCursorPos, out bool clippedStart, out bool clippedEnd)
        {
            StringBuilder head = new StringBuilder();
            StringBuilder mid = new StringBuilder();

            float totalStartWidth = mFont.MeasureString(mStartCutoffString).X;
            float totalEndWidth = mFont.MeasureString(mEndCutoffString).X;

            // Must run before the two ComputeWhichCharacterAPositionFallsOn calls below.
            GetCharacterWidths(text);

            float totalStringPositionAtFirstChar = 0;
            float totalStringPositionAtEndChar = mFont.MeasureString(text).X;

            // initial position
            float cursorPositionFromStringStart =
                mFont.MeasureString(text.Substring(0, cursorPos)).X;
            outCursorPos = cursorPositionFromStringStart;

            float width_half = mWidth / 2;
            float windowStartPosition =
                (cursorPositionFromStringStart - width_half);
            float windowEndPosition =
                (cursorPositionFromStringStart + width_half);

            float WindowStartFinal;
            float WindowEndFinal;

            if (windowStartPosition < totalStringPositionAtFirstChar &&
                windowEndPosition > totalStringPositionAtEndChar)
            {
                // no chops.
                WindowStartFinal = totalStringPositionAtFirstChar;
                WindowEndFinal = totalStringPositionAtEndChar;
            }
            else if (windowStartPosition < totalStringPositionAtFirstChar)
            {
                WindowStartFinal = totalStringPositionAtFirstChar;
                WindowEndFinal = totalStringPositionAtFirstChar + mWidth;
            }
            else if (windowEndPosition > totalStringPositionAtEndChar)
            {
                WindowStartFinal = totalStringPositionAtEndChar - mWidth;
                WindowEndFinal = totalStringPositionAtEndChar;
            }
            else
            {
                // window is within string.
                WindowStartFinal = windowStartPosition;
                WindowEndFinal = windowEndPosition;
            }

            // determine the chop points.
            bool startIsCut = false;
            bool endIsCut = false;
            int startCharacterIndex = ComputeWhichCharacterAPositionFallsOn(WindowStartFinal, out startIsCut);
            int endCharacterIndex = ComputeWhichCharacterAPositionFallsOn(WindowEndFinal, out endIsCut);

            // Draw fades the characters at an edge that is clipped.
            clippedStart = startCharacterIndex > 0;
            clippedEnd = endCharacterIndex < text.Length - 1;
            // Empty text gives an empty result.
            if (text.Length > 0)
            {
                // Both end characters are kept even when only part of each lies in the window, so
                // the result can be slightly wider than mWidth.
                mid.Append(text.Substring(startCharacterIndex, endCharacterIndex - startCharacterIndex + 1));
            }

            if (startIsCut)
            {
                // adjust the position of the cursor since the string we are now printing is
                // going to start somewhere in the middle of another back in the original full
                // string.
                outCursorPos -= mFont.MeasureString(text.Substring(0, startCharacterIndex)).X;
            }

            head.Append(mid.ToString());

            return head.ToString();
        }

        /// <summary>
        /// Draws the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="text">The text.</param>
        /// <param name="pos">The pos.</param>
        /// <param name="cursorPos">The cursor pos.</param>
        /// <param name="cursorString">The cursor string.</param>
        /// <returns></returns>
        public Rectangle Draw(SpriteBatch spriteBatch, string text, Vector2 pos, int cursorPos, string cursorString)
        {
            Vector2 dim = Vector2.Zero;
            if (text != null)
            {
                // find out where the cursor is for this text window
                float cursorScreenPos;
                bool clippedStart;
                bool clippedEnd;
                string limitedText = TrimToWindow(text, cursorPos, out cursorScreenPos, out clippedStart, out clippedEnd);

                Vector2 charPos = Vector2.Zero;
                for (int i = 0; i < limitedText.Length; i++)
                {
                    // length of the fade at a clipped edge, in characters
                    const int FADE_LENGTH = 3;
                    // A side that is not clipped counts as FADE_LENGTH away, so it never fades.
                    int distToLeftEdge = clippedStart ? i : FADE_LENGTH;
                    int distToRightEdge = clippedEnd ? (limitedText.Length - 1 - i) : FADE_LENGTH;

                    // min of those two is the distance from the nearest edge
                    // which is the population we are basing on now
                    int dist = Utility.Clamp(Utility.Min(distToLeftEdge, distToRightEdge), 0, FADE_LENGTH);

                    // normalize it by the normal fade length
                    float normDist = (dist + 1) / (float)(FADE_LENGTH + 1);

                    // make it go deeper quicker
                    float factor = Utility.Curve_BoostUp(normDist);

                    Color fontColor = new Color(mFontColor, factor);
                    spriteBatch.DrawString(mFont, limitedText[i].ToString(), pos + charPos, fontColor);
                    charPos += new Vector2(mFont.MeasureString(limitedText[i].ToString()).X, 0);
                }

                // draw the cursor
                spriteBatch.DrawString(
                    mFont,
                    cursorString,
                    pos + new Vector2(cursorScreenPos - 0, 2),
                    mFontColor);

                dim = mFont.MeasureString(limitedText);
            }
            return new Rectangle((int)pos.X, (int)pos.Y, (int)dim.X, (int)dim.Y);
        }

        /// <summary>
        /// Gets the dims.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="pos">The pos.</param>
        /// <returns></returns>
        public Rectangle GetDims(string text, Vector2 pos)
        {
            float tmp;
            bool tmpb, tmpe;

            string limitedText = TrimToWindow(text, 0, out tmp, out tmpb, out tmpe);

            Vector2 dim = mFont.MeasureString(limitedText);

            return new Rectangle((int)pos.X, (int)pos.Y, (int)dim.X, (int)dim.Y);
        }
    } // class
} // namespace
