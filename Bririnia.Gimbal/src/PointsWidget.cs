/*
 * Draws a HUD strip of team scores that grows leftward from a right-hand anchor point. Each team's
 * points appear in its HUD color inside a capped segment, with dividers between segments and a
 * "Points" title at the far left. It takes no input and has no update work. The fonts and textures
 * load in the constructor, so content loading must be available when it is created.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    public sealed class PointsWidget : IGUIControl
    {
        /// <summary>
        /// mPosition is relative to the corner passed to Draw. mOrigin is recomputed from the two
        /// on every Draw.
        /// </summary>
        Vector2 mOrigin, mPosition;
        SpriteFont mFont;
        Texture2D mLeftTexture;
        Texture2D mMiddleTexture;
        Texture2D mRightTexture;
        Texture2D mDividerTexture;
        World mWorld;

        public PointsWidget(Vector2 pos, World world)
        {
            mFont = Utility.LoadFont("MoireBig");
            // Only the constructor snaps the position. The Position setter stores values as given.
            mPosition = Utility.Snap(pos);
            mWorld = world;
            mLeftTexture = Utility.LoadTexture("pointswidget_left");
            mMiddleTexture = Utility.LoadTexture("pointswidget_middle");
            mRightTexture = Utility.LoadTexture("pointswidget_right");
            mDividerTexture = Utility.LoadTexture("pointswidget_divider");
        }

        #region IGUIControl Members

        public bool WantsToHogInput
        {
            get { return false; }
        }

        public bool Hovering
        {
            get { return false; }
        }

        public bool Hide { get; set; }
        public bool GreyOut { get; set; }

        public Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Never consumes input.
        /// </summary>
        public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
        {
            return false;
        }

        public void Update(GameTime gameTime)
        {

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
        {
            // mOrigin is refreshed even when the widget then draws nothing.
            mOrigin = upperLeftCorner + mPosition;
            // Nothing is drawn for a hidden widget or for fewer than two teams. This also means
            // both cap branches below always have a team to draw.
            if (Hide || mWorld.GetAllTeams().Count < 2)
                return;
            Vector2 currentPos = mOrigin;
            int divSize = 3;
            // Walks the teams from last to first while moving currentPos left, so team 0 ends up
            // leftmost. For three teams: the last team gets the right cap at origin minus its
            // width, then a divider a further divider width plus 3 pixels left. The middle team
            // gets a middle segment plus divider, each offset by its width plus 3. Team 0 gets the
            // left cap. With two teams there is no middle segment.
            for (int i = mWorld.GetAllTeams().Count - 1; i >= 0; i--)
            {
                var text = mWorld.GetAllTeams()[i].Points.ToString();
                var color = mWorld.GetAllTeams()[i].GetColor(TeamColorType.HUDColor);
                if (i == mWorld.GetAllTeams().Count - 1)
                {
                    currentPos += new Vector2(-mRightTexture.Width, 0);
                    spriteBatch.Draw(mRightTexture, currentPos, Color.White);
                    // Each score is centered in its segment, 2 pixels below the texture's middle.
                    Vector2 text1Pos = currentPos + new Vector2(mRightTexture.Width / 2, mRightTexture.Height / 2 + 2);
                    spriteBatch.DrawString(mFont, text, Utility.CenterText(mFont, text1Pos, text, 1), color);
                    currentPos += new Vector2(-mDividerTexture.Width - divSize, 0);
                    spriteBatch.Draw(mDividerTexture, currentPos, Color.White);
                }
                else if (i == 0)
                {
                    // The left cap is not followed by a divider, because nothing is drawn to its
                    // left except the title.
                    currentPos += new Vector2(-mLeftTexture.Width - divSize, 0);
                    spriteBatch.Draw(mLeftTexture, currentPos, Color.White);
                    Vector2 text2Pos = currentPos + new Vector2(mLeftTexture.Width / 2, mLeftTexture.Height / 2 + 2);
                    spriteBatch.DrawString(mFont, text, Utility.CenterText(mFont, text2Pos, text, 1), color);
                    
                }
                else
                {
                    currentPos += new Vector2(-mMiddleTexture.Width - divSize, 0);
                    spriteBatch.Draw(mMiddleTexture, currentPos, Color.White);
                    Vector2 textCenterPos = currentPos + new Vector2(mMiddleTexture.Width / 2, mMiddleTexture.Height / 2 + 2);
                    spriteBatch.DrawString(mFont, text, Utility.CenterText(mFont, textCenterPos, text, 1), color);
                    currentPos += new Vector2(-mDividerTexture.Width - divSize, 0);
                    spriteBatch.Draw(mDividerTexture, currentPos, Color.White);
                }
            }
            const string cHudTitle = "Points";
            // The title ends 12 pixels left of the leftmost segment and is pushed 6 pixels down.
            currentPos += new Vector2(-mFont.MeasureString(cHudTitle).X - 12, 6);
            spriteBatch.DrawString(mFont, cHudTitle, currentPos, Color.White);
        }

        #endregion
    }
}
