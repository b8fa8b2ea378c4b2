using System;
using System.Globalization;
using System.Windows.Data;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.View {

	/// <summary>
	/// Converts a chosen value's double representation (ranging from 0.0 - 1.0) into an integer representation (ranging from 0 - 100) that can be displayed as percentage in the GUI.
	///
	/// This is only really expected to be used here with btnSlider_Volume, but it may be used in any toggleMenu-types button.
	///
	/// Some functions are not implemented here, as they are not expected to be used.
	/// </summary>
	public class VolumeConverter : IValueConverter
	{
		/// <summary>
		/// Convert a double ranging from 0.0 to 1.0 to a whole number percentage from 0 to 100, that can be set from the GUI.
		/// Returns 0 for all other value types.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns>The integer value used to represent the chosen value as a percentage. IE: the integer representing btnSlider_Volume's PercentageValue. This integer is separate from the main integer, which should remain the same.</returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// SHOULD BE:
			// PercentageValue == Value * 100
			// thus,
			// PercentageValue / 100 == Value

			if (value is double)
			{
				// The cast truncates toward zero instead of rounding, so 0.567 gives 56 and 1.0
				// gives 100. Values outside 0..1 are not clamped, so 1.5 gives 150.
				return (int)((double)value * 100);
			}
			else
			{
				// A boxed float, int or null is not a double, so it shows as 0 instead of causing
				// an error.
				return 0;
			}
		}

		/// <summary>
		/// Not Implemented. Expects you to always use a number.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			// Any binding that writes back from the target throws here, so bindings that use this
			// converter need to be one-way.
			throw new NotImplementedException();
		}
	}
}
