/*
 * A GUI control that lets the user build an ordered list of link targets by clicking an "Add" area
 * and then a component, with a second button that removes the most recent link. DoInput runs a
 * small state machine over mWeArePicking and mReadyForInput. The owner feeds PotentialLink and
 * PotentialLinkWorldPos in each frame and reacts to OnStartAdd and OnDone. Draw records the screen
 * origin that DoInput later uses for hit tests, and Update should run before Draw so the label
 * offset is measured. Once WorldToScreenTransform is set, Draw also renders a line from the
 * control to each linked component and to the pending target.
 */
namespace Bririnia.Gimbal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    public sealed class ComponentLinker : IGUIControl
    {
        public event BasicEventCallback OnDone;
        public event BasicEventCallback OnStartAdd;

        public ComponentLinker(Vector2 pos)
        {
            mPosition = Utility.Snap(pos);
            mFont = Utility.LoadFont("colinsfont");
            mClearTexture = Utility.LoadTexture("inputpicker_clear");
            mClearHoverTexture = Utility.LoadTexture("inputpicker_clear_hover");
            mLinkIconTexture = Utility.LoadTexture("link_icon");
            mTerminatorTexture = Utility.LoadTexture("link_terminator");

            mTextBoxBorder = new StretchyBox("textbox");
            mTextBoxBorder.LoadContent();
            mStaticTextDisplay = new TextBoxSlidingWindow(mFont, Color.White, 100);

            mLinkList = new List<Component>();
            mLinkLine = new LINE("link_line", false);
            mLinkLine.LoadContent();
        }

        /// <summary>
        /// Debounce flag: it is cleared after each add, clear or pick action and set again only on
        /// a DoInput call where Utility.IsNoDownKeysAtAll reports true, so one held click or key
        /// cannot fire a second action on the next frame.
        /// </summary>
        private bool mReadyForInput; 

        public Vector2 Position { get { return mPosition; } }

        private Vector2 mOrigin;
        private Vector2 mPosition;
        private SpriteFont mFont;
        private Texture2D mLinkIconTexture;
        private Texture2D mClearTexture;
        private Texture2D mClearHoverTexture;
        private Texture2D mTerminatorTexture;
        private bool mClearHover;
        private bool mAddHover;

        private string mLabel;
        public string Label
        {
            get { return mLabel; }
            set { mLabel = value; }
        }

        private StretchyBox mTextBoxBorder;
        private ITextRenderer mStaticTextDisplay;
        private Vector2 mLabelStartPos;
        private MouseState mLastMouseState;
        private bool mWeArePicking;
        private List<Component> mLinkList;

        public List<Component> LinkList
        {
            get { return mLinkList; }
            set { mLinkList = value; }
        }

        private Matrix mWorldToScreenTransform;
        private bool mHaveTransform;
        private LINE mLinkLine;
        /// <summary>
        /// Setting this is what turns on link lines in Draw; until the first assignment
        /// mHaveTransform stays false and only the label and buttons are drawn.
        /// </summary>
        public Matrix WorldToScreenTransform 
        {
            get { return mWorldToScreenTransform; }
            set 
            {
                mWorldToScreenTransform = value;
                mHaveTransform = true;
            }
        }
        
        /// <summary>
        /// Returns true while a pick is in progress, matching WantsToHogInput, so the caller can
        /// keep routing input here. Clicks are edge-triggered: a button counts only when it is
        /// pressed now and was released in mLastMouseState.
        /// </summary>
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            if (mReadyForInput && !Hide)
            {
                var pos = new Vector2(mouseState.X, mouseState.Y);

                if (mWeArePicking)
                {
                    // Escape or the right mouse button abandons a pick; the early return also
                    // skips this frame's mLastMouseState update.
                    if (keyboardState.IsKeyDown(Keys.Escape) ||
                        mouseState.RightButton == ButtonState.Pressed)
                    {
                        // Cancel linking.
                        CancelPick();
                        return false;
                    }

                    if (mouseState.LeftButton == ButtonState.Pressed &&
                        mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        // Could be trying to select a component as a link target.
                        if (PotentialLink != null)
                        {
                            // A component already in the list is not added twice, yet OnDone still
                            // fires and the pick still ends.
                            if (!mLinkList.Contains(PotentialLink))
                            {
                                mLinkList.Add(PotentialLink);
                            }
                            OnDone(this, new EventArgs());
                            mWeArePicking = false;
                            mReadyForInput = false;
                            GimbalGameManager.SoundManager.Play("bink");
                        }
                        else
                        {
                            // A left click while PotentialLink is null, meaning nothing is under
                            // the cursor, ends the pick without adding a link.
                            CancelPick();
                            return false;
                        }
                    }
                }

                if (mWeArePicking)
                {
                    var radarBounds = new Vector2(256, 256);
                    // The box spans -128 to 128 on both world axes around the world origin.
                    if (!Utility.PointIsInRect(PotentialLinkWorldPos, -radarBounds / 2, radarBounds))
                    {
                        if (mouseState.LeftButton == ButtonState.Pressed &&
                             mLastMouseState.LeftButton == ButtonState.Released)
                        {
                            CancelPick();
                        }
                    }
                }

                // Clear/Cancel
                mClearHover = false;
                // Hit tests use mOrigin from the last Draw, so before the first Draw they test
                // against the zero vector. The clear box spans x 48 to 74 from the origin, just
                // right of the Add box at -6 to 47.
                if (Utility.PointIsInRect(pos, mOrigin + new Vector2(48, 0), new Vector2(26, 24)))
                {
                    mClearHover = true;
                    if (mouseState.LeftButton == ButtonState.Pressed &&
                        mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        if (mWeArePicking)
                        {
                            CancelPick();
                        }
                        else if (mLinkList.Count > 0)
                        {
                            // Links are appended in order, so this removes the most recently added
                            // one; with an empty list the click only sets the hover state.
                            mLinkList.RemoveAt(mLinkList.Count - 1);
                            OnDone(this, new EventArgs());
                            mReadyForInput = false;
                            GimbalGameManager.SoundManager.Play("bink_low");
                        }
                    }
                }

                // Start Add
                mAddHover = false;
                if (Utility.PointIsInRect(pos, mOrigin + new Vector2(-6, 0), new Vector2(53, 24)))
                {
                    mAddHover = true;
                    if (mouseState.LeftButton == ButtonState.Pressed &&
                        mLastMouseState.LeftButton == ButtonState.Released)
                    {
                        if (mWeArePicking)
                        {
                            CancelPick();
                        }
                        else
                        {
                            // Entering pick mode fires OnStartAdd; from the next ready frame on,
                            // the picking branches above handle clicks.
                            mWeArePicking = true;
                            OnStartAdd(this, new EventArgs());
                            mReadyForInput = false;
                            GimbalGameManager.SoundManager.Play("bink");
                        }
                    }
                }

                mLastMouseState = mouseState;


                return mWeArePicking;
            }
            else
            {
                if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
                {
                    mReadyForInput = true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ends a pick without adding anything and fires OnDone; unlike the add and clear paths it
        /// leaves mReadyForInput unchanged.
        /// </summary>
        private void CancelPick()
        {
            OnDone(this, new EventArgs());
            mWeArePicking = false;
            GimbalGameManager.SoundManager.Play("bink_low");
        }

        public Vector2 PotentialLinkWorldPos { get; set; }
        public Component PotentialLink { get; set; }

        public void Update(GameTime gameTime)
        {
            // Puts the label's right edge 14 px left of the control origin: a label 60 px wide
            // gives x = -4 - 10 - 60 = -74.
            mLabelStartPos = new Vector2(-4 - 10 - mFont.MeasureString(mLabel).X, 2);
        }

        public bool WantsToHogInput
        {
            get { return mWeArePicking; }
        }

        public bool Hovering
        {
            get { return false; }
        }

        public bool Hide { get; set; }

        public bool GreyOut { get; set; }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // mOrigin is updated before the Hide check, so hit tests track the layout even while
            // hidden; DoInput ignores input when Hide is set.
            mOrigin = upperLeftCorner + mPosition;
            if (Hide)
            {
                return;
            }
            spriteBatch.DrawString(mFont, mLabel, mOrigin + mLabelStartPos, Color.White);
            mTextBoxBorder.Draw(spriteBatch, mOrigin + new Vector2(-2, 2), new Vector2(48, 20));
            if (mAddHover)
            {
                mTextBoxBorder.Draw(spriteBatch, mOrigin + new Vector2(-2, 2), new Vector2(48, 20));
            }

            spriteBatch.DrawString(mFont, "Add", mOrigin + new Vector2(1, 2), Color.White);

            mTextBoxBorder.Draw(spriteBatch, mOrigin + new Vector2(50, 2), new Vector2(21, 20));
            spriteBatch.Draw(mLinkIconTexture, mOrigin + new Vector2(74, 0), Color.White);

            if (mClearHover)
            {
                spriteBatch.Draw(mClearHoverTexture, mOrigin + new Vector2(49, 1), Color.White);
            }
            else
            {
                spriteBatch.Draw(mClearTexture, mOrigin + new Vector2(49, 1), Color.White);
            }

            if (mHaveTransform)
            {
                foreach (var l in mLinkList)
                {
                    // Draw the links the user has already made.
                    var startVec = mOrigin + new Vector2(104, 12);
                    // Targets are stored in world space and mapped to screen each frame, so the
                    // lines follow components as the view moves.
                    var targetVec = Vector2.Transform(l.AbsolutePosition, mWorldToScreenTransform);
                    // Both ends are pulled 4 px inward along the line; from (0,0) to (100,0) the
                    // line is drawn from (4,0) to (96,0).
                    var adj = Utility.SafeNormalize(targetVec - startVec) * 4;
                    // Finished links use alpha 170, fainter than the 230 of the pending link
                    // below.
                    var darkcyan = new Color(49, 255, 238, 170);

                    mLinkLine.Draw(spriteBatch, startVec + adj, targetVec - adj, 1, darkcyan);
                    // The terminator sprite is drawn 8 px up and left of the target point.
                    spriteBatch.Draw(mTerminatorTexture, targetVec + new Vector2(-8, -8), Color.White);
                }

                if (mWeArePicking)
                {
                    // Draw the line represeting the new link they're making.
                    var startVec = mOrigin + new Vector2(104, 12);
                    Vector2 targetVec;
                    // While a component is under the cursor the pending line snaps to it;
                    // otherwise it follows the free world position the owner supplies.
                    if (PotentialLink != null)
                    {
                        targetVec = Vector2.Transform(PotentialLink.AbsolutePosition, mWorldToScreenTransform);
                    }
                    else
                    {
                        targetVec = Vector2.Transform(PotentialLinkWorldPos, mWorldToScreenTransform);
                    }
                    var adj = Utility.SafeNormalize(targetVec - startVec) * 4;
                    var darkcyan = new Color(49, 255, 238, 230);

                    mLinkLine.Draw(spriteBatch, startVec + adj, targetVec - adj, 1, darkcyan);
                    spriteBatch.Draw(mTerminatorTexture, targetVec + new Vector2(-8, -8), Color.White);
                }
            }
        }
    }
}
