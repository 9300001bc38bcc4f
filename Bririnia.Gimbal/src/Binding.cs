/*
 * Holds one input binding (a keyboard key, a gamepad button, a mouse button, or nothing), and
 * BindingType decides which of the three stored fields is live. Constructors and setters fill the
 * fields. HandSerialize and HandDeserialize move a binding through a stream in a fixed layout, and
 * ToString builds a short display name. Equals and GetHashCode look only at the type and the live
 * field, so a stale value left in an unused field never affects comparison.
 */
namespace Bririnia.Gimbal
{
    // This object can represent 1 mouse button, 1 keyboard key, or 1 Gamepad button.  It also services being uninitialized.
    [System.Serializable]
    public sealed class Binding : IHandSerialized
    {
        #region member variables

        private BindingType mBindingType;
        private Microsoft.Xna.Framework.Input.Keys mKeyBind;
        private Microsoft.Xna.Framework.Input.Buttons mGamepadButtonBind;
        private MouseButtons mMouseButtonBind;

        #endregion member variables

        /// <summary>
        /// Writes the type as one byte, then the live field: one byte for a key or mouse button, or
        /// an int for a gamepad button. A None binding writes only the type byte. HandDeserialize
        /// must read the same order and widths.
        /// </summary>
        public void HandSerialize(System.IO.Stream s)
        {
            Utility.StreamWrite((byte)BindingType, s);
            switch (mBindingType)
            {
            case BindingType.Key:
                Utility.StreamWrite((byte)KeyBind, s);
                break;
            case BindingType.GamepadButton:
                Utility.StreamWrite((int)GamepadButtonBind, s);
                break;
            case BindingType.MouseButton:
                Utility.StreamWrite((byte)MouseButtonBind, s);
                break;
            }
        }

        public void HandDeserialize(System.IO.Stream s)
        {
            // Reads back in the order HandSerialize wrote. Only the live field is assigned, so the
            // other fields keep whatever this object held before. An unknown type byte reads
            // nothing more, and ToString later throws for it.
            BindingType = (BindingType)Utility.StreamReadByte(s);
            switch (mBindingType)
            {
            case BindingType.Key:
                KeyBind = (Microsoft.Xna.Framework.Input.Keys)Utility.StreamReadByte(s);
                break;
            case BindingType.GamepadButton:
                GamepadButtonBind = (Microsoft.Xna.Framework.Input.Buttons)Utility.StreamReadInt(s);
                break;
            case BindingType.MouseButton:
                MouseButtonBind = (MouseButtons)Utility.StreamReadByte(s);
                break;
            }
        }

        #region custom constructors

        public Binding()
        {
        }

        // copy constructor
        public Binding(Binding source)
        {
            // Copies all four fields, including the unused ones, so the copy equals the source and
            // later setter calls on either object do not affect the other.
            mBindingType = source.mBindingType;
            mKeyBind = source.mKeyBind;
            mGamepadButtonBind = source.mGamepadButtonBind;
            mMouseButtonBind = source.mMouseButtonBind;
        }

        // Key Binding
        public Binding(Microsoft.Xna.Framework.Input.Keys inKey)
        {
            mKeyBind = inKey;
            mBindingType = BindingType.Key;
        }

        // Gamepad Binding
        public Binding(Microsoft.Xna.Framework.Input.Buttons inButton)
        {
            mGamepadButtonBind = inButton;
            mBindingType = BindingType.GamepadButton;
        }

        // Mouse Binding
        public Binding(MouseButtons inMouse)
        {
            mMouseButtonBind = inMouse;
            mBindingType = BindingType.MouseButton;
        }

        #endregion custom constructors

        #region custom methods

        // binding type accessor
        public BindingType BindingType
        {
            get
            {
                return mBindingType;
            }
            set
            {
                // Changing the type alone neither clears nor sets the other fields; whichever
                // field becomes live keeps its earlier value.
                mBindingType = value;
            }
        }

        // key accessor
        public Microsoft.Xna.Framework.Input.Keys KeyBind
        {
            get
            {
                return mKeyBind;
            }
            set
            {
                mKeyBind = value;
            }
        }

        // mouse button
        public MouseButtons MouseButtonBind
        {
            get
            {
                return mMouseButtonBind;
            }
            set
            {
                mMouseButtonBind = value;
            }
        }

        // gamepad button
        public Microsoft.Xna.Framework.Input.Buttons GamepadButtonBind
        {
            get
            {
                return mGamepadButtonBind;
            }
            set
            {
                mGamepadButtonBind = value;
            }
        }

        /// <summary>
        /// A key drops every "Oem" in its enum name, so OemComma shows as "Comma Key". Gamepad
        /// names are shortened, and None gives an empty string.
        /// </summary>
        public override string ToString()
        {
            switch (mBindingType)
            {
            case BindingType.None:
                return "";
            case BindingType.Key:
                return mKeyBind.ToString().Replace("Oem", "")+" Key";
            case BindingType.GamepadButton:
                return "Gamepad "+ShortenPadStrings(mGamepadButtonBind.ToString());
            case BindingType.MouseButton:
                return "Mouse " + mMouseButtonBind.ToString();
            default:
                // Reached only when mBindingType holds a value outside the four named cases, such
                // as one cast from an unexpected byte in HandDeserialize.
                throw new System.Exception("Error, in ToString(), of Binding.cs");
            }
        }

        // Reduce size of key names
        private string ShortenPadStrings(string inString)
        {
            // Each Replace works on the result of the one before. For example, "DPadUp" becomes
            // "Up" and "LeftThumbstick" becomes "LStick", so ToString shows "Gamepad Up" and
            // "Gamepad LStick".
            return inString.Replace("DPad", "").Replace("RightThumbstick", "RStick").Replace("LeftThumbstick", "LStick").Replace("RightTrigger", "RTrigger").Replace("LeftTrigger", "LTrigger");
        }

        // Needed for dictionary and hash code lookups.  This method treats the binding object as a value rather than object reference.
        public override bool Equals(object obj)
        {
            Binding rhs = obj as Binding;

            // A null argument, a non-Binding argument or a different type is never equal. Two None
            // bindings are always equal, whatever their fields hold.
            if (rhs != null && BindingType == rhs.BindingType)
            {
                switch (BindingType)
                {
                case BindingType.None:
                    return true;
                case BindingType.Key:
                    return KeyBind == rhs.KeyBind;
                case BindingType.GamepadButton:
                    return GamepadButtonBind == rhs.GamepadButtonBind;
                case BindingType.MouseButton:
                    return MouseButtonBind == rhs.MouseButtonBind;
                default:
                    return false;
                }
            }
            return false;
        }

        // Needed for dictionary and hash code lookups.  This method treats the binding object as a value rather than object reference.
        public override int GetHashCode()
        {
            // The hash uses only the field that the current type reads, as Equals does, so two
            // equal bindings whose unused fields differ still hash the same.
            switch (mBindingType)
            {
            case BindingType.Key:
                // Worked values: key 3 gives 3*32 = 96, mouse 3 gives 3*32*256 = 24576, and
                // gamepad 3 stays 3. Equal hashes across types do no harm, because Equals also
                // compares the type.
                return (int)KeyBind * 32;
            case BindingType.GamepadButton:
                return (int)(GamepadButtonBind);
            case BindingType.MouseButton:
                return (int)MouseButtonBind * 32 * 256;
            default:
                // None and any unnamed type hash to 0, which agrees with Equals treating all None
                // bindings as equal.
                return 0;
            }
        }
        #endregion custom methods
    }
}
