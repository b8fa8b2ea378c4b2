using System;

namespace Mpv.NET.API
{
    /// <summary>
    /// Thrown when an mpv call fails.
    /// </summary>
    public class MpvAPIException : Exception
    {
        public MpvAPIException(string message) : base(message)
        {
        }
    }
}
