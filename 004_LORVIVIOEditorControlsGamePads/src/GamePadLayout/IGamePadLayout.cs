using System.Linq;

namespace LORVIVIO.Editor.Controls.GamePads.GamePadLayout
{
	/// <summary>
	/// Screen layout bound to one controller slot, refreshed from live controller state each
	/// update.
	/// </summary>
	public interface IGamePadLayout
	{
		bool HasPendingInputThisUpdate { get;  }
		/// <summary>
		/// Settable, unlike the pending flag.
		/// </summary>
		bool HasInputChangedThisUpdate { get;set; }

		/// <summary>
		/// Gets the pad index for this IGamePadLayout
		/// </summary>
		uint PadIndex { get; }

		/// <summary>
		/// Updates the IGamePadLayout from the given IGamePad
		/// </summary>
		void UpdateFromGamePad(IGamePad gamePad);
	}
}
