/*
 * Holds one track's details in public fields with no logic or checks, so any field a caller never
 * sets keeps its type's default value.
 */
using System;

namespace Mpv.NET.Player
{
    public class TrackInfo
    {
        // Generic properties
        public string trackid;
        public bool isSelected;
        public string title;
        public string type;
        public string language;
        public string codec;

        // External track details
        public bool isExternal;
        public string externalFilePath;

        // Video-specific properties
        public Int64 videoWidth;
        public Int64 videoHeight;
        public double videoFps;

        // Audio-specific properties
        public Int64 audioChannelCount;
        public Int64 audioSampleRate;

        // Additional properties
        public bool isDefault;
        /// <summary>
        /// Typed as object, so readers must cast it back to whatever type was stored.
        /// </summary>
        public object user_data;
    }
}
