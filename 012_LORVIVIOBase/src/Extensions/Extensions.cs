namespace LORVIVIO.Base.Extensions
{
    /// <summary>
    /// Extension methods shared by the editor libraries.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The value limited to the range min to max.
        /// </summary>
        public static int Clamp(this int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// The value limited to the range min to max.
        /// </summary>
        public static uint Clamp(this uint value, uint min, uint max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }
}
