/*
 * Holds immutable snapshots of a player's video, audio and subtitle tracks with value equality, so
 * two snapshots compare equal when none of their entries differ. Entries compare by all four
 * fields. The info compares its three lists element by element in order, and its hash code mixes
 * per-list hashes built the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    public class RsPlayerTrackEntry
    {
        public RsPlayerTrackEntryType Type { get; }

        public long Id { get; }

        public bool IsDefault { get; }

        public bool IsSelected { get; }

        public RsPlayerTrackEntry(RsPlayerTrackEntryType type, long id, bool isDefault, bool isSelected)
        {
            Type = type;
            Id = id;
            IsDefault = isDefault;
            IsSelected = isSelected;
        }

        /// <summary>
        /// Two entries are equal only when type, id, default flag and selection all match, so a
        /// change of selection alone makes them unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is RsPlayerTrackEntry other))
                return false;

            return Type == other.Type && Id == other.Id && IsDefault == other.IsDefault && IsSelected == other.IsSelected;
        }

        public override int GetHashCode()
        {
            // A fixed seed and multiplier combine the four fields in order. The multiplications
            // wrap on overflow in the default unchecked context.
            int hashCode = -1916266681;
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + IsDefault.GetHashCode();
            hashCode = hashCode * -1521134295 + IsSelected.GetHashCode();
            return hashCode;
        }
    }

    public class RsPlayerTrackInfo
    {
        public ReadOnlyCollection<RsPlayerTrackEntry> VideoTracks { get; }

        public ReadOnlyCollection<RsPlayerTrackEntry> AudioTracks { get; }

        public ReadOnlyCollection<RsPlayerTrackEntry> SubtitleTracks { get; }

        /// <summary>
        /// Each sequence is copied into a new list, so later changes to the source do not reach the
        /// snapshot. A null sequence makes the List constructor throw ArgumentNullException.
        /// </summary>
        public RsPlayerTrackInfo(IEnumerable<RsPlayerTrackEntry> videoTracks, IEnumerable<RsPlayerTrackEntry> audioTracks, IEnumerable<RsPlayerTrackEntry> subtitleTracks)
        {
            VideoTracks = new ReadOnlyCollection<RsPlayerTrackEntry>(new List<RsPlayerTrackEntry>(videoTracks));
            AudioTracks = new ReadOnlyCollection<RsPlayerTrackEntry>(new List<RsPlayerTrackEntry>(audioTracks));
            SubtitleTracks = new ReadOnlyCollection<RsPlayerTrackEntry>(new List<RsPlayerTrackEntry>(subtitleTracks));
        }

        public override bool Equals(object obj)
        {
            if (!(obj is RsPlayerTrackInfo other))
                return false;
            if (AudioTracks.Count != other.AudioTracks.Count)
                return false;
            
            // Order matters: the same tracks listed in a different order are not equal.
            return (CompareTrackEntryCollection(VideoTracks, other.VideoTracks) &&
                CompareTrackEntryCollection(AudioTracks, other.AudioTracks) &&
                CompareTrackEntryCollection(SubtitleTracks, other.SubtitleTracks));
        }

        public override int GetHashCode()
        {
            int hashCode = -1372314998;
            hashCode = hashCode * -1521134295 + GetTrackEntryCollectionHashCode(VideoTracks);
            hashCode = hashCode * -1521134295 + GetTrackEntryCollectionHashCode(AudioTracks);
            hashCode = hashCode * -1521134295 + GetTrackEntryCollectionHashCode(SubtitleTracks);
            return hashCode;
        }

        private bool CompareTrackEntryCollection(ReadOnlyCollection<RsPlayerTrackEntry>first, ReadOnlyCollection<RsPlayerTrackEntry>second)
        {
            if (first.Count != second.Count)
                return false;
            for (int i = 0; i < first.Count; i++)
            {
                if (!first[i].Equals(second[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The hash is seeded with the count, so lists of different lengths tend to differ, and a
        /// null entry contributes 0. For example, an empty list hashes to 0, and a list with one
        /// entry whose hash is h gives 1 * -1521134295 + h.
        /// </summary>
        private int GetTrackEntryCollectionHashCode(ReadOnlyCollection<RsPlayerTrackEntry> tracks)
        {
            int hashCode = tracks.Count;
            foreach (var track in tracks)
                hashCode = hashCode * -1521134295 + (track?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
