/*
 * Wraps a tooltip labelled with an input mapping's name; Clear sends it away and removes its TipID
 * entry from the shared tooltip database.
 */
namespace Bririnia.Gimbal
{
	public class GameToolTip
	{
		public GameControlsToolTipID TipID;
		public ToolTipCommon Common;

		public GameToolTip(GameControlsToolTipID tipID, InputMapping inputMapping)
		{
			TipID = tipID;
			Common = new ToolTipCommon();
			Common.InputMapping = inputMapping;
			Common.Label = inputMapping.Name;
		}

		public void Clear()
		{
			Common.SendAway();
			GimbalGameManager.ToolTipDatabase.ClearToolTip(TipID);
		}
	}
}
