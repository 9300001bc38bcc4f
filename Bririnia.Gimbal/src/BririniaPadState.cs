/*
 * Wraps one polled frame of controller input so callers can query buttons and sticks without
 * caring which kind of device produced them. A snapshot combines an XNA GamePadState with the
 * button list of the first DirectInput pad, if any; button queries try the XNA state first and
 * then fall back to fixed indices in the DirectInput list. Stick deflections come only from the
 * XNA pad. GetPressedButtons scans every Buttons value and caches the result. Equals and ToString
 * rely on that cache, so the order in which these calls are made changes their results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
  public sealed class BririniaPadState
  {
    /// <summary>
    /// Builds an empty state without polling any device: both connection flags are false, the
    /// DirectInput list is empty and the sticks stay at Vector2.Zero, so IsConnected is false.
    /// </summary>
    public BririniaPadState()
    {
      mXBoxIsConnected = false;
      mPCPadState = new List<ButtonState>(120);
      mPCIsConnected = false;
      mPressedButtons = new List<Buttons>();
    }

    /// <summary>
    /// Captures a snapshot from the given XNA state and from whatever DirectInput pad is listed
    /// when the constructor runs.
    /// </summary>
    public BririniaPadState(GamePadState xboxState)
    {
      mXBoxPadState = xboxState;
      mXBoxIsConnected = mXBoxPadState.IsConnected;

      // Only the device at index 0 is read; any further DirectInput pads are ignored.
      if (Rensatix.Xna.Input.DirectInputGamepad.Gamepads.Count > 0)
      {
        mPCPadState = Rensatix.Xna.Input.DirectInputGamepad.Gamepads[0].Buttons.List;
        mPCIsConnected = true;
      }
      else
      {
        mPCPadState = new List<ButtonState>(120);
        mPCIsConnected = false;
      }

      mPressedButtons = new List<Buttons>();

      // The sticks are read only from the XNA pad, so with only a DirectInput pad attached both
      // deflections stay at Vector2.Zero.
      if (mXBoxIsConnected)
      {
        mLeftStickDeflection = new Vector2(mXBoxPadState.ThumbSticks.Left.X, mXBoxPadState.ThumbSticks.Left.Y);
        mRightStickDeflection = new Vector2(mXBoxPadState.ThumbSticks.Right.X, mXBoxPadState.ThumbSticks.Right.Y);
      }
    }

    public Vector2 LeftStickDeflection
    {
      get { return mLeftStickDeflection; }
    }

    public Vector2 RightStickDeflection
    {
      get { return mRightStickDeflection; }
    }

    public bool IsConnected
    {
      get { return (mXBoxIsConnected || mPCIsConnected); }
    }

    /// <summary>
    /// Returns true if the XNA state reports the button. Otherwise, when a DirectInput pad is
    /// attached, it checks the matching slot in that pad's button list.
    /// </summary>
    public bool IsButtonDown(Buttons inButton)
    {
      try
      {
        if (mXBoxPadState.IsButtonDown(inButton)) return true;

        if (mPCIsConnected)
        {
          // DirectInput slots 0 to 7 map in order to X, Y, A, B, LeftShoulder, RightShoulder,
          // LeftTrigger and RightTrigger. Any other button can only come from the XNA state.
          switch (inButton)
          {
            case Buttons.X:
              // Each Count guard lets a device with fewer buttons report the missing ones as up
              // rather than indexing past the end; a pad with 3 buttons, for example, reads only
              // X, Y and A.
              if (mPCPadState.Count > 0)
              {
                if (mPCPadState[0] == ButtonState.Pressed)
                {
                  return true;
                }
              }
              break;

            case Buttons.Y:
              if (mPCPadState.Count > 1)
              {
                if (mPCPadState[1] == ButtonState.Pressed)
                {
                  return true;
                }
              }
              break;

            case Buttons.A:
              if (mPCPadState.Count > 2)
              {
                if (mPCPadState[2] == ButtonState.Pressed)
                {
                  return true;
                }
              }
              break;

            case Buttons.B:
              if (mPCPadState.Count > 3)
              {
                if (mPCPadState[3] == ButtonState.Pressed)
                {
                  return true;
                }
              }
              break;

            case Buttons.LeftShoulder:
              {
                if (mPCPadState.Count > 4)
                {
                  if (mPCPadState[4] == ButtonState.Pressed)
                  {
                    return true;
                  }
                }
                break;
              }

            case Buttons.RightShoulder:
              {
                if (mPCPadState.Count > 5)
                {
                  if (mPCPadState[5] == ButtonState.Pressed)
                  {
                    return true;
                  }
                }
                break;
              }

            case Buttons.LeftTrigger:
              {
                if (mPCPadState.Count > 6)
                {
                  if (mPCPadState[6] == ButtonState.Pressed)
                  {
                    return true;
                  }
                }
                break;
              }

            case Buttons.RightTrigger:
              {
                if (mPCPadState.Count > 7)
                {
                  if (mPCPadState[7] == ButtonState.Pressed)
                  {
                    return true;
                  }
                }
                break;
              }
          }
        }
      }
      catch (Exception)
      {
        // An exception from either source is treated as the button being up.
        return false;
      }

      return false;
    }

    public bool IsButtonUp(Buttons inButton)
    {
      return (!IsButtonDown(inButton));
    }

    /// <summary>
    /// Tests every value of the Buttons enum one by one and stores the hits in mPressedButtons,
    /// replacing the previous result. The returned array is a fresh copy.
    /// </summary>
    internal Buttons[] GetPressedButtons()
    {
      mPressedButtons.Clear();

      foreach (Buttons swatch in Enum.GetValues(typeof(Buttons)))
      {
        if (IsButtonDown(swatch)) mPressedButtons.Add(swatch);
      }

      return mPressedButtons.ToArray();
    }

    /// <summary>
    /// Returns whatever the most recent GetPressedButtons call recorded; on a state that was never
    /// refreshed this is an empty array.
    /// </summary>
    internal Buttons[] GetPressedButtonsNoRefresh()
    {
      return mPressedButtons.ToArray();
    }

    /// <summary>
    /// Calling this refreshes the cached pressed-button list as a side effect, so later Equals
    /// calls see the new contents.
    /// </summary>
    public override string ToString()
    {
      StringBuilder strbuf = new StringBuilder();
      Buttons[] frbuf = GetPressedButtons();
      foreach (Buttons swatch in frbuf)
      {
        strbuf.Append(swatch.ToString());
        strbuf.Append(";");
      }
      return strbuf.ToString();
    }

    /// <summary>
    /// Compares only the cached pressed-button lists of the two objects. Connection flags and stick
    /// values are ignored, and two states that were never refreshed count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      BririniaPadState blah = obj as BririniaPadState;
      if (blah != null)
      {
        Buttons[] sbuf = this.GetPressedButtonsNoRefresh();
        Buttons[] fbuf = blah.GetPressedButtonsNoRefresh();

        // Both arrays are filled in the same enum order, so an element-by-element match means the
        // same set of buttons; for example, [A, X] versus [A] fails at the length check.
        if (sbuf.Length != fbuf.Length) return false;

        for (int i = 0; i < sbuf.Length; i++)
        {
          if (sbuf[i] != fbuf[i])
          {
            return false;
          }
        }

        return true;
      }

      return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    private GamePadState mXBoxPadState;
    private List<ButtonState> mPCPadState;

    private bool mXBoxIsConnected;
    private bool mPCIsConnected;

    private Vector2 mLeftStickDeflection = Vector2.Zero;
    private Vector2 mRightStickDeflection = Vector2.Zero;

    /// <summary>
    /// Cache filled by GetPressedButtons and read by GetPressedButtonsNoRefresh and Equals.
    /// </summary>
    private List<Buttons> mPressedButtons;
  }
}
