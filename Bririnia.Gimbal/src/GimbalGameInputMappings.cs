/*
 * Holds the game's named input mappings, one public field per action, each starting with a default
 * key, a mouse button or an argument-less binding. Once per frame, the caller passes keyboard, pad
 * and mouse states to UpdateInput, which polls the fifteen general actions in declaration order
 * and stops at the first one that fires its handler. After a mapping is rebound, ClearConflicts
 * strips the same bindings from the other general actions. GetInputMapping looks an action up by
 * tooltip ID, and the copy constructor gives an independent set with the same bindings but no
 * handlers.
 */
using System;
using System.Linq;
using K = Microsoft.Xna.Framework.Input.Keys;
using MG = Microsoft.Xna.Framework.Graphics;
using M = Microsoft.Xna.Framework;
using MI = Microsoft.Xna.Framework.Input;

namespace Bririnia.Gimbal
{
    /// <summary>
    /// A collection of input mappings that describe how the input, be it from
    /// keyboard, gamepad, or mouse, controls various features in game.
    /// </summary>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    public sealed class GimbalGameInputMappings
    {
        /// <summary>
        /// General actions. UpdateInput, ClearConflicts and the copy constructor visit these fields
        /// in this order, and GetInputMapping reaches each of them. A new field here must also be
        /// added to each of those methods to be polled, deconflicted, copied or found.
        /// </summary>
        public InputMapping ToggleDebugMode;
        public InputMapping ToggleConsole;
        public InputMapping ToggleScope;
        public InputMapping ZoomIn;
        public InputMapping ZoomOut;
        public InputMapping GameChat;
        public InputMapping TeamChat;
        public InputMapping AdminChat;
        public InputMapping ToggleScoreboard;
        public InputMapping CameraMatchPosition;
        public InputMapping CameraMatchAngle;
        public InputMapping CameraStationary;
        public InputMapping CameraMachinima;
        public InputMapping Suicide;
        public InputMapping ScreenShot;

        /// <summary>
        /// Default ship designer controls. Only the constructors touch these. UpdateInput,
        /// ClearConflicts and GetInputMapping skip them, so they are not polled here, and rebinding
        /// a general action does not remove a clashing binding from them.
        /// </summary>
        public InputMapping DesignerDefaultThrusterA;
        public InputMapping DesignerDefaultThrusterB;
        public InputMapping DesignerDefaultTurnA;
        public InputMapping DesignerDefaultTurnB;
        public InputMapping DesignerDefaultWeaponA;
        public InputMapping DesignerDefaultWeaponB;
        public InputMapping DesignerDefaultPing;
        public InputMapping DesignerDefaultFlare;

        /// <summary>
        /// Builds the default layout. Each mapping starts with exactly one binding and no handler,
        /// so until handlers are attached through OnTriggered, UpdateInput on this set never
        /// returns early.
        /// </summary>
        public GimbalGameInputMappings()
        {
            // An argument-less Binding is still added to the list, so IsBound is true for this
            // mapping and for AdminChat, CameraMachinima and ScreenShot, which are made the same
            // way.
            ToggleDebugMode = new InputMapping(new Binding(), "Toggle Debug Mode");

            ToggleConsole = new InputMapping(new Binding(K.OemTilde), "Toggle Console");
            ToggleScope = new InputMapping(new Binding(MouseButtons.MiddleClick), "Toggle Scope");

            ZoomIn = new InputMapping(new Binding(K.OemCloseBrackets), "Zoom In");
            ZoomOut = new InputMapping(new Binding(K.OemOpenBrackets), "Zoom Out");
            GameChat = new InputMapping(new Binding(K.Y), "Chat");

            TeamChat = new InputMapping(new Binding(K.U), "Team Chat");
            AdminChat = new InputMapping(new Binding(), "Admin Chat (Admin Only)");
            ToggleScoreboard = new InputMapping(new Binding(K.Tab), "Toggle Scoreboard");
            CameraMatchPosition = new InputMapping(new Binding(K.F5), "North Camera");
            CameraMatchAngle = new InputMapping(new Binding(K.F6), "Dogfighting Camera");
            CameraStationary = new InputMapping(new Binding(K.F7), "Stationary Camera");
            CameraMachinima = new InputMapping(new Binding(), "Machinima Camera");
            Suicide = new InputMapping(new Binding(K.K), "Suicide");
            ScreenShot = new InputMapping(new Binding(), "Screenshot");
            
            DesignerDefaultThrusterA = new InputMapping(new Binding(K.Up), "Engine Forward");
            DesignerDefaultThrusterB = new InputMapping(new Binding(K.Down), "Engine Back");
            DesignerDefaultTurnA = new InputMapping(new Binding(K.Left), "Turn Left");
            DesignerDefaultTurnB = new InputMapping(new Binding(K.Right), "Turn Right");
            DesignerDefaultWeaponA = new InputMapping(new Binding(MouseButtons.LeftClick), "Weapon Primary");
            DesignerDefaultWeaponB = new InputMapping(new Binding(MouseButtons.RightClick), "Weapon Secondary");
            DesignerDefaultPing = new InputMapping(new Binding(K.Enter), "Sensor Ping");
            DesignerDefaultFlare = new InputMapping(new Binding(K.Space), "Flare");
        }

        /// <summary>
        /// Deep copy: the InputMapping copy constructor makes new Binding objects and carries over
        /// the name and the current triggered state, but not the OnTriggered handler. Editing the
        /// copy's bindings leaves source unchanged. Because the triggered state is copied, a key
        /// held at copy time does not count as a fresh press on the copy. A null field in source
        /// yields an empty, unnamed mapping rather than null.
        /// </summary>
        public GimbalGameInputMappings(GimbalGameInputMappings source)
        {
            this.ToggleDebugMode = new InputMapping(source.ToggleDebugMode);

            this.ToggleConsole = new InputMapping(source.ToggleConsole);
            this.ToggleScope = new InputMapping(source.ToggleScope);
            this.ZoomIn = new InputMapping(source.ZoomIn);
            this.ZoomOut = new InputMapping(source.ZoomOut);
            this.GameChat = new InputMapping(source.GameChat);
            this.TeamChat = new InputMapping(source.TeamChat);
            this.AdminChat = new InputMapping(source.AdminChat);
            this.ToggleScoreboard = new InputMapping(source.ToggleScoreboard);
            this.CameraMatchPosition = new InputMapping(source.CameraMatchPosition);
            this.CameraMatchAngle = new InputMapping(source.CameraMatchAngle);
            this.CameraStationary = new InputMapping(source.CameraStationary);
            this.CameraMachinima = new InputMapping(source.CameraMachinima);
            this.Suicide = new InputMapping(source.Suicide);
            this.ScreenShot = new InputMapping(source.ScreenShot);

            this.DesignerDefaultThrusterA = new InputMapping(source.DesignerDefaultThrusterA);
            this.DesignerDefaultThrusterB = new InputMapping(source.DesignerDefaultThrusterB);
            this.DesignerDefaultTurnA = new InputMapping(source.DesignerDefaultTurnA);
            this.DesignerDefaultTurnB = new InputMapping(source.DesignerDefaultTurnB);
            this.DesignerDefaultWeaponA = new InputMapping(source.DesignerDefaultWeaponA);
            this.DesignerDefaultWeaponB = new InputMapping(source.DesignerDefaultWeaponB);
            this.DesignerDefaultPing = new InputMapping(source.DesignerDefaultPing);
            this.DesignerDefaultFlare = new InputMapping(source.DesignerDefaultFlare);
        }

        /// <summary>
        /// Polls the general actions in field order. InputMapping.UpdateInput returns true only on
        /// the update where a mapping goes from not triggered to triggered and has a handler, which
        /// it has just called. The early return then leaves every later mapping unpolled, and each
        /// keeps its old triggered state. Example: if Y and U go down in the same frame, GameChat
        /// fires and the method returns. TeamChat is updated on the next call, still sees U held
        /// after a false state, and fires then. A pending Trigger() on a skipped mapping also
        /// waits.
        /// </summary>
        public void UpdateInput(MI.KeyboardState inKeys, BririniaPadState inButtons, MI.MouseState inMouse)
        {
            // Null fields are skipped here, unlike in ClearConflicts.
            if (this.ToggleDebugMode != null)
                if (this.ToggleDebugMode.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.ToggleConsole != null)
                if (this.ToggleConsole.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.ToggleScope != null) 
                if (this.ToggleScope.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.ZoomIn != null) 
                if (this.ZoomIn.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.ZoomOut != null) 
                if (this.ZoomOut.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.GameChat != null) 
                if (this.GameChat.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            if (this.TeamChat != null) 
                if (this.TeamChat.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.AdminChat != null) 
                if (this.AdminChat.UpdateInput(inKeys, inButtons, inMouse))
                    return;

            if (this.ToggleScoreboard != null) 
                if (this.ToggleScoreboard.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            if (this.CameraMatchPosition != null)
                if (this.CameraMatchPosition.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            if (this.CameraMatchAngle != null) 
                if (this.CameraMatchAngle.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            if (this.CameraStationary != null) 
                if (this.CameraStationary.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            if (this.CameraMachinima != null) 
                if (this.CameraMachinima.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            if (this.Suicide != null) 
                if (this.Suicide.UpdateInput(inKeys, inButtons, inMouse))
                    return;
            
            // Last in line, so there is nothing left to stop and its result is ignored.
            if (this.ScreenShot != null) 
                this.ScreenShot.UpdateInput(inKeys, inButtons, inMouse);
        }

        /// <summary>
        /// Removes, from every general action other than mapping itself, any binding that Equals
        /// one of mapping's bindings, so a key just assigned to mapping stops driving its old
        /// action. The skip compares references, so a mapping that is not one of these fields loses
        /// nothing but still strips matching bindings from all of them. Each field here must be
        /// non-null. Example: after Suicide is rebound to Tab, if Binding.Equals matches the two
        /// Tab bindings, ToggleScoreboard loses its only binding and is left unbound.
        /// </summary>
        public void ClearConflicts(InputMapping mapping)
        {
            if (mapping != this.ToggleDebugMode)
                this.ToggleDebugMode.ClearConflicts(mapping);

            if (mapping != this.ToggleConsole)
                this.ToggleConsole.ClearConflicts(mapping);
            
            if (mapping != this.ToggleScope)
                this.ToggleScope.ClearConflicts(mapping);

            if (mapping != this.ZoomIn)
                this.ZoomIn.ClearConflicts(mapping);

            if (mapping != this.ZoomOut)
                this.ZoomOut.ClearConflicts(mapping);

            if (mapping != this.GameChat)
                this.GameChat.ClearConflicts(mapping);

            if (mapping != this.TeamChat)
                this.TeamChat.ClearConflicts(mapping);

            if (mapping != this.AdminChat)
                this.AdminChat.ClearConflicts(mapping);

            if (mapping != this.ToggleScoreboard)
                this.ToggleScoreboard.ClearConflicts(mapping);

            if (mapping != this.CameraMatchPosition)
                this.CameraMatchPosition.ClearConflicts(mapping);

            if (mapping != this.CameraMatchAngle)
                this.CameraMatchAngle.ClearConflicts(mapping);

            if (mapping != this.CameraStationary)
                this.CameraStationary.ClearConflicts(mapping);

            if (mapping != this.CameraMachinima)
                this.CameraMachinima.ClearConflicts(mapping);

            if (mapping != this.Suicide)
                this.Suicide.ClearConflicts(mapping);

            if (mapping != this.ScreenShot)
                this.ScreenShot.ClearConflicts(mapping);
        }

        /// <summary>
        /// Returns the live field, not a copy, so rebinding through the result changes this set.
        /// The designer mappings have no case here, and any ID without a case returns null, so
        /// callers must check the result.
        /// </summary>
        internal InputMapping GetInputMapping(GameControlsToolTipID tipID)
        {
            switch (tipID)
            {
                case GameControlsToolTipID.AdminChat:            
                    return this.AdminChat;
                case GameControlsToolTipID.CameraMatchAngle:
                    return this.CameraMatchAngle;
                case GameControlsToolTipID.CameraMatchPosition:
                    return this.CameraMatchPosition;
                case GameControlsToolTipID.CameraStationary:
                    return this.CameraStationary;
                case GameControlsToolTipID.CameraMachinima:
                    return this.CameraMachinima;
                case GameControlsToolTipID.GameChat:
                    return this.GameChat;
                case GameControlsToolTipID.ScreenShot:
                    return this.ScreenShot;
                case GameControlsToolTipID.Suicide:
                    return this.Suicide;
                case GameControlsToolTipID.TeamChat:
                    return this.TeamChat;
                case GameControlsToolTipID.ToggleConsole:
                    return this.ToggleConsole;
                case GameControlsToolTipID.ToggleDebugMode:
                    return this.ToggleDebugMode;
                case GameControlsToolTipID.ToggleScope:
                    return this.ToggleScope;
                case GameControlsToolTipID.ToggleScoreboard:
                    return this.ToggleScoreboard;
                case GameControlsToolTipID.ZoomIn:
                    return this.ZoomIn;
                case GameControlsToolTipID.ZoomOut:
                    return this.ZoomOut;
                default:
                    return null;
            }
        }
    }
}
