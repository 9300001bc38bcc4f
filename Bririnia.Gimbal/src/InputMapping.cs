using System;
using System.Collections.Generic;
using MI = Microsoft.Xna.Framework.Input;
using System.IO;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A mapping from some input to some event. Can be bound to multiple
    /// inputs, and will trigger an "OnTriggered" event if one of those
    /// inputs is pressed.
    /// </summary>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1035:ICollectionImplementationsHaveStronglyTypedMembers")]
    public sealed class InputMapping : IHandSerialized
    {
        #region Fields
        /// <summary>
        /// The name is the label shown to the player and is also written out with the bindings.
        /// </summary>
        string mName;
        List<Binding> mBindings;
        /// <summary>
        /// Holds at most one handler; see the OnTriggered accessor.
        /// </summary>
        private event BasicEventCallback mOnTriggeredEvent;
        #endregion

        #region HandSerialize
        /// <summary>
        /// Hands serializes the current state of the object to a stream.
        /// </summary>
        /// <param name="s">The stream to serialize to.</param>
        public void HandSerialize(Stream s)
        {
            Utility.StreamWrite(this.Name, s);
            // The count is stored as one byte, so more than 255 bindings would be written with a
            // wrong count and the stream would not read back in order.
            Utility.StreamWrite((byte)mBindings.Count, s);
            foreach (Binding b in mBindings)
                b.HandSerialize(s);
        }
        /// <summary>
        /// Hands deserializes the state of the object from a stream.
        /// </summary>
        /// <param name="s">The stream to deserialize from.</param>
        public void HandDeserialize(Stream s)
        {
            // Reads fields in exactly the order HandSerialize writes them; changing either side
            // alone breaks saved files. The loaded list replaces any bindings present.
            this.Name = Utility.StreamReadString(s);
            int len = Utility.StreamReadByte(s);
            mBindings = new List<Binding>(len);
            for (int i = 0; i < len; i++)
            {
                Binding b = new Binding();
                b.HandDeserialize(s);
                mBindings.Add(b);
            }
        }
        #endregion

        #region Construction
        public InputMapping() { mBindings = new List<Binding>(); }

        public InputMapping(string name)
        {
            mName = name;
            mBindings = new List<Binding>();
        }
        public InputMapping(Binding inBinding, string name)
        {
            mName = name;
            mBindings = new List<Binding>();
            mBindings.Add(inBinding);
        }

        public InputMapping(Binding inBinding, BasicEventCallback callback, string name)
        {
            mName = name;
            mBindings = new List<Binding>();
            mBindings.Add(inBinding);
            this.OnTriggered += callback;
        }
        
        /// <summary>
        /// Creates a new InputMapping with the values of the source one,
        /// meaning that the same inputs that are triggering one will also trigger the new one.
        /// OnTriggered events WILL NOT BE copied.
        /// </summary>
        /// <param name="source"></param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public InputMapping(InputMapping source) 
        {
            mBindings = new List<Binding>();
            if (source != null)
            {
                this.mName = source.mName;
                foreach (Binding b in source.mBindings)
                    mBindings.Add(new Binding(b));
                // The pressed state is copied so that a key held while the copy is made does not
                // fire the copy again at once.
                this.mIsTriggered = source.mIsTriggered;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// The name of the event associated with the mapping.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Whether or not any input is bound to the mapping.
        /// </summary>
        public bool IsBound { get { return mBindings.Count > 0; } }

        /// <summary>
        /// Event that gets called whenever the mapping is triggered by some input.
        /// Adding a handler replaces the previous one.
        /// </summary>
        public event BasicEventCallback OnTriggered
        {
            add { mOnTriggeredEvent = value; }
            remove { }
        }
        #endregion

        #region Bindings
        /// <summary>
        /// All current bindings that can trigger the mapping.
        /// </summary>
        public List<Binding> Bindings { get { return mBindings; } }

        /// <summary>
        /// Clears all current bindings.
        /// </summary>
        public void UnBind() { mBindings.Clear(); }

        /// <summary>
        /// Adds a new binding to the mapping. If replaceAll is set to true,
        /// all previous bindings will be removed first.
        /// </summary>
        /// <param name="binding">The binding to add.</param>
        /// <param name="replaceAll">Whether to clear bindings first.</param>
        public void Bind(Binding binding, bool replaceAll)
        {
            if (replaceAll)
                mBindings.Clear();
            mBindings.Add(binding);
        }
        #endregion

        #region Input
        bool mIsTriggered;
        bool mForceTrigger;

        /// <summary>
        /// Whether or not the mapping is currently being triggered by an input.
        /// </summary>
        public bool IsTriggered { get { return mIsTriggered || mForceTrigger; } }

        /// <summary>
        /// Updates to see if any bound input is currently pressed. If so,
        /// the mapping is triggered.
        /// </summary>
        /// <param name="inKeys">The keyboard state to use.</param>
        /// <param name="inButtons">The gamepad state to use.</param>
        /// <param name="inMouse">The mouse state to use.</param>
        /// <returns>Whether or not the mapping was triggered.</returns>
        public bool UpdateInput(MI.KeyboardState inKeys, BririniaPadState inButtons, MI.MouseState inMouse)
        {
            bool previousSetting = mIsTriggered;
            mIsTriggered = IsBeingTriggeredByInput(inKeys, inButtons, inMouse) || mForceTrigger;
            mForceTrigger = false;

            if (mIsTriggered && !previousSetting && mOnTriggeredEvent != null)
            {
                mOnTriggeredEvent(this, new EventArgs());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forces a triggering the mapping the next time UpdateInput()
        /// is called, no matter what the input is.
        /// NOTE: This does not call the OnTriggered event of any bindings.
        /// </summary>
        public void Trigger()
        {
            mForceTrigger = true;
        }

        /// <summary>
        /// Determines whether any bound input is pressed without triggering the OnTriggered
        /// event.
        /// </summary>
        /// <param name="inKeys">The keyboard state to use.</param>
        /// <param name="inButtons">The gamepad state to use.</param>
        /// <param name="inMouse">The mouse state to use.</param>
        /// <returns>Whether or not any bound input is currently pressed.</returns>
        public bool IsBeingTriggeredByInput(MI.KeyboardState inKeys, BririniaPadState inButtons, MI.MouseState inMouse)
        {
            foreach (Binding b in mBindings)
            {
                switch (b.BindingType)
                {
                    case BindingType.Key:
                        if (inKeys.IsKeyDown(b.KeyBind))
                            return true;
                        break;
                    case BindingType.GamepadButton:
                        if (inButtons.IsButtonDown(b.GamepadButtonBind))
                            return true;
                        break;
                    case BindingType.MouseButton:
                        if (BririniaMouse.IsMouseButtonDown(inMouse, b.MouseButtonBind))
                            return true;
                        break;
                    case BindingType.None: return false;
                    default: throw new Exception("Error, in IsBeingTriggeredByInput(), of InputMapping.cs");
                }
            }
            return false;
        }
        #endregion

        #region Utility
        /// <summary>
        /// Removes all bindings that are equal to those on the mapping given.
        /// </summary>
        /// <param name="mapping">The mapping to check against.</param>
        internal void ClearConflicts(InputMapping mapping)
        {
            this.mBindings.RemoveAll(item =>
            {
                foreach (Binding other in mapping.Bindings)
                {
                    if (item.Equals(other))
                        return true;
                }
                return false;
            });
        }
        #endregion
    }
}
