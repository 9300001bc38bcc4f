/*
 * A GUI control that shows the name of an InputMapping and its first binding, and lets the user
 * rebind it or clear it with the mouse. A full click inside the text box creates a Getty, which
 * captures the new input. While the Getty exists it receives all input, and its done and cancel
 * callbacks apply the result and raise OnDone. Draw must run before DoInput gives correct hit
 * tests, because Draw stores the screen origin that DoInput uses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
  public sealed class InputPicker : IGUIControl
  {
    /// <summary>
    /// The text box spans 250 pixels and starts at (8, 24) relative to the control. The static text
    /// renderer gets 230 pixels so text stays clear of the clear button.
    /// </summary>
    public InputPicker(Vector2 pos, bool displayOnOneLine)
    {
      mPosition = Utility.Snap(pos);
      mWidth = 250;

      mFont = Utility.LoadFont("colinsfont");

      mDisplayOnOneLine = displayOnOneLine;

      mClearTexture = Utility.LoadTexture("inputpicker_clear");
      mClearHoverTexture = Utility.LoadTexture("inputpicker_clear_hover");

      mTextBoxBorder = new StretchyBox("textbox");
      mTextBoxBorder.LoadContent();

      mStaticTextDisplay = new TextBoxSlidingWindow(mFont, Color.White, mWidth - 20);
      mTextStartPos = new Vector2(8, 24);
    }

    public InputPicker(Vector2 pos) : this(pos, false)
    {

    }

    public Vector2 Position
    {
      get
      {
        return mPosition;
      }
    }

    public event BasicEventCallback OnDone;

    #region Properties

    public InputMapping InputMapping
    {
      set
      {
        mInputMapping = value;
      }

      get
      {
        return mInputMapping;
      }
    }

    #endregion

    #region Events

    /// <summary>
    /// Called when the Getty finishes capturing. It checks whether the mouse is over the clear
    /// button first; if so, the capture ends by clearing every binding instead of storing the
    /// captured one.
    /// </summary>
    public void DoneCallback(object sender, EventArgs e)
    {
      mGetty = null;

      MouseState ms = Mouse.GetState();
      Vector2 m = new Vector2(ms.X, ms.Y);
      // The clear hit box is mOrigin plus (8,24) plus (226,0), so it spans (234,24) to (258,48)
      // relative to the control.
      if (Utility.PointIsInRect(m, mOrigin + mTextStartPos + new Vector2(226, 0), new Vector2(24, 24)))
      {
        mClearHover = true;
        if (ms.LeftButton == ButtonState.Pressed)
        {
          mInputMapping.Bindings.Clear();
          // Calls OnDone only when a handler is subscribed, like the path below.
          if (OnDone != null)
            OnDone(this, null);
          // In this path the sound plays whether or not OnDone has a subscriber.
          GimbalGameManager.SoundManager.Play("bink");
          return;
        }
      }

      // A captured binding is stored only when the event args carry one and a mapping is set.
      // OnDone is raised in either case.
      GettyEventArgs values = e as GettyEventArgs;

      if (values != null && mInputMapping != null)
      {
        mInputMapping.Bind(values.Binding, true);
      }

      if (OnDone != null)
      {
        OnDone(this, null);
        GimbalGameManager.SoundManager.Play("bink");
      }
    }

    /// <summary>
    /// Drops the Getty without changing the mapping. The low sound plays only when OnDone has a
    /// subscriber.
    /// </summary>
    public void CancelCallback(object sender, EventArgs e)
    {
      mGetty = null;
      if (OnDone != null)
      {
        OnDone(this, null);
        GimbalGameManager.SoundManager.Play("bink_low");
      }
    }

    #endregion

    #region IGUIControl

    /// <summary>
    /// Handles one frame of mouse input. The return value is whether a press on the text box is
    /// currently held, or, while capturing, whatever the Getty returns.
    /// </summary>
    public bool DoInput(GameTime gameTime, KeyboardState keyboardState, BririniaPadState bririniaPadState, MouseState mouseState)
    {
      // The control ignores input until a frame arrives with no key or mouse button down. This
      // keeps the click that opened the surrounding screen from also activating the control.
      if (mReadyForInput && !Hide)
      {
        Vector2 mousePos = new Vector2(mouseState.X, mouseState.Y);
        mClearHover = false;

        // While a Getty is capturing, all input goes to it. The last mouse state is still updated
        // so edge detection stays correct once capture ends.
        if (mGetty != null)
        {
          mLastMouseState = mouseState;
          return mGetty.DoInput(gameTime, keyboardState, bririniaPadState, mouseState);
        }
        else if (Utility.PointIsInRect(mousePos, mOrigin + mTextStartPos + new Vector2(226, 0), new Vector2(24, 24)))
        {
          mClearHover = true;
          // Only the frame where the left button goes from released to pressed counts, so holding
          // the button clears just once.
          if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
          {
            mInputMapping.Bindings.Clear();
            GimbalGameManager.SoundManager.Play("bink_low");
            if (OnDone != null)
              OnDone(this, null);
          }
        }

        // The text-box rectangle, (4,24) to (258,48), overlaps the clear button. The hover check
        // keeps a click on the clear button from also starting a capture.
        if (!mClearHover && Utility.PointIsInRect(mousePos, mOrigin + mTextStartPos + new Vector2(-4, 0), new Vector2(mWidth + 4, 24)))
        {
          if (mouseState.LeftButton == ButtonState.Pressed && mLastMouseState.LeftButton == ButtonState.Released)
          {
            // A click needs both a press and a release inside the box. The press is remembered
            // here, and the release in the next branch opens the Getty.
            mCaughtDownClick = true;
            GimbalGameManager.SoundManager.Play("bink");
          }
          else if (mouseState.LeftButton == ButtonState.Released)
          {
            if (mCaughtDownClick && mLastMouseState.LeftButton == ButtonState.Pressed)
            {
              mGetty = new Getty(mTextStartPos, mWidth - 20, WrapMode.WindowBound);
              mGetty.OnDone += DoneCallback;
              mGetty.OnCancel += CancelCallback;
            }
            mCaughtDownClick = false;
          }
        }
        else
        {
          // Moving off the box, or onto the clear button, cancels a pending press.
          mCaughtDownClick = false;
        }

        mLastMouseState = mouseState;
        // The previous mouse state must be stored every frame for the press and release edge tests
        // above to work.
        return mCaughtDownClick;
      }
      else
      {
        if (Utility.IsNoDownKeysAtAll(keyboardState, mouseState))
          mReadyForInput = true;
        return false;
      }
    }

    public void Update(GameTime gameTime)
    {
      if (mGetty != null)
      {
        mGetty.Update(gameTime);
      }

      // In one-line mode the label sits to the left of the box, ending 6 pixels before the
      // control's origin; a name 100 pixels wide goes at x = -106. Otherwise the label stays at
      // (0,0), above the box.
      if (mDisplayOnOneLine && mInputMapping != null)
      {
        mLabelStartPos = new Vector2(-6 - mFont.MeasureString(mInputMapping.Name).X, 25);
      }
    }

    public bool WantsToHogInput
    {
      get { return (mGetty != null); }
    }

    public bool Hovering
    {
      get { return false; }
    }

    public bool Hide
    {
      get;
      set;
    }

    public bool GreyOut
    {
      get;
      set;
    }

    /// <summary>
    /// Stores the screen origin before the Hide check, so hit tests in DoInput follow the control
    /// even while it is hidden.
    /// </summary>
    public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 upperLeftCorner)
    {
      mOrigin = upperLeftCorner + mPosition;

      if (Hide) return;

      if (mInputMapping != null)
      {
        spriteBatch.DrawString(mFont, mInputMapping.Name, mOrigin + mLabelStartPos, Color.White);
      }

      // With a width of 250 the border is drawn at (6,26) relative to the control, sized 250 by
      // 20.
      mTextBoxBorder.Draw(spriteBatch, mOrigin + mTextStartPos + new Vector2(-2, 2), new Vector2(mWidth, 20));

      if (mClearHover)
      {
        spriteBatch.Draw(mClearHoverTexture, mOrigin + new Vector2(235, 25), Color.White);
      }
      else
      {
        spriteBatch.Draw(mClearTexture, mOrigin + new Vector2(235, 25), Color.White);
      }

      if (mGetty != null)
      {
        mTextBoxBorder.Draw(spriteBatch, mOrigin + mTextStartPos + new Vector2(-2, 2), new Vector2(mWidth, 20));
        mGetty.Draw(gameTime, spriteBatch, mOrigin);
      }
      else if (mCaughtDownClick)
      {
        // While a press on the box is held, a placeholder is shown instead of the current binding.
        mTextBoxBorder.Draw(spriteBatch, mOrigin + mTextStartPos + new Vector2(-2, 2), new Vector2(mWidth, 20));
        mStaticTextDisplay.Draw(spriteBatch, "???????", mOrigin + mTextStartPos, 0, "");
      }
      else if (mInputMapping != null)
      {
        // Only the first binding is displayed, and nothing is shown when the mapping has no
        // bindings.
        if (mInputMapping.Bindings.Count > 0)
          mStaticTextDisplay.Draw(
            spriteBatch,
            mInputMapping.Bindings[0].ToString(),
            mOrigin + mTextStartPos,
            0,
            "");
      }
    }

    #endregion

    #region Members

    private InputMapping mInputMapping;

    /// <summary>
    /// Stays false until DoInput sees a frame with nothing held down. It is never reset afterwards.
    /// </summary>
    private bool mReadyForInput;
    private Vector2 mOrigin;
    private Vector2 mPosition;
    private float mWidth;
    private bool mDisplayOnOneLine;
    private SpriteFont mFont;
    private Texture2D mClearTexture;
    private Texture2D mClearHoverTexture;

    private bool mClearHover;

    private StretchyBox mTextBoxBorder;
    private ITextRenderer mStaticTextDisplay;
    private Getty mGetty;

    private Vector2 mLabelStartPos;

    private Vector2 mTextStartPos;

    /// <summary>
    /// The previous frame's mouse state, used to tell a new press or release from a held button.
    /// </summary>
    private MouseState mLastMouseState;
    private bool mCaughtDownClick;
    #endregion
  }
}
