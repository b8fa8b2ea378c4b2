/*
 * Adapts an SCE Pad to the GamePad base so GamePadManager can poll it like any other pad.
 * GetGamePads builds one instance for each UserId value. Update polls the device, publishes
 * whether it has input through SetHasInput, and fills the given layout only when it does.
 */
namespace LORVIVIO.Editor.Controls.GamePads
{
    using System;
    using System.Collections.Generic;
    using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;
    using LORVIVIO.Interop.SCE;

    /// <summary>
    /// 
    /// </summary>
    public class SceGamePad : GamePad
    {
        #region Properties and Associated Member Data
        /// <summary>
        /// 
        /// </summary>
        private readonly LORVIVIO.Interop.SCE.Pad _gamePad;

        /// <summary>
        /// 
        /// </summary>
        public LORVIVIO.Interop.SCE.Pad GamePad
        {
            get
            {
                return _gamePad;
            }
        }
        #endregion // Properties and Associated Member Data

        #region Overridden Properties and Members
        /// <summary>
        /// 
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                return _gamePad.IsConnected();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool HasInputChangedThisUpdate
        {
            get
            {
                return _gamePad.HasInputChanged();
            }
        }
        #endregion // Overridden Properties and Members

        #region Constructor(s)
        /// <summary>
        /// 
        /// </summary>
        public SceGamePad(UserId id)
        {
            _gamePad = new Pad(id);
        }

        /// <summary>
        /// 
        /// </summary>
        public static List<IGamePad> GetGamePads()
        {
            List<IGamePad> gamePads = new List<IGamePad>();
            // Enum.GetValues lists every UserId value, so there is one pad object per value,
            // connected or not.
            foreach (UserId userId in Enum.GetValues(typeof(UserId)))
            {
                gamePads.Add(new SceGamePad(userId));
            }
            return gamePads;
        }
        #endregion // Constructor(s)

        #region Overridden Methods
        /// <summary>
        /// 
        /// </summary>
        public override bool Connect()
        {
            return _gamePad.Connect();
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool Update(IGamePadLayout gamePadLayout)
        {
            // Each failed check clears the pending flag and returns false, which lets
            // GamePadManager give the port to another pad on this pass.
            if (!_gamePad.Update())
            {
                SetHasInput(false);
                return false;
            }

            if (!_gamePad.IsConnected())
            {
                SetHasInput(false);
                return false;
            }

            // A connected pad with no input is treated like no pad, and the layout stays unfilled.
            if (!_gamePad.HasAnyInput())
            {
                SetHasInput(false);
                return false;
            }

            // The flag is raised before the layout is filled because UpdateFromGamePad copies
            // HasPendingInputThisUpdateImmediate from this pad.
            SetHasInput(true);

            gamePadLayout.UpdateFromGamePad(this);

            return true;
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool Disconnect()
        {
            return _gamePad.Disconnect();
        }
        #endregion // Overridden Methods
    } // SceGamePad
} // LORVIVIO.Editor.Controls.GamePads
