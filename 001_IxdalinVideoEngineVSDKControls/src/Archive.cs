/*
 * Holds a copy of the archive tracks and groups their records by track ID. AddRecords must run
 * once before the indexer is read, because it creates the per-track lists. Both accessors return
 * copies, so callers cannot change what is stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Ixdalin.VideoSDK;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// This class is a container for track objects and their records 
	/// received from archive media database.
	/// </summary>
	internal class Archive
	{
		private List<TrackInfo> _tracks;
		private Hashtable _records;
    
		internal Archive(List<TrackInfo> tracks)
		{
			_tracks = new List<TrackInfo>(tracks.ToArray());
            _records = new Hashtable(_tracks.Count);
		}

		internal ArrayList this[int iTrackID]
		{
			get
			{
				return (ArrayList)((ArrayList)_records[iTrackID]).Clone();
			}
		}

        internal List<TrackInfo> Tracks
		{
			get
			{
                return new List<TrackInfo>(_tracks.ToArray());
			}
		}

		internal void AddRecords(ArrayList records)
		{
			int i;
			for(i = 0; i < _tracks.Count; i++)
			{
				// A second AddRecords call throws here, because Hashtable.Add rejects a track ID
				// that is already present.
				_records.Add(_tracks[i].TrackID, new ArrayList());
			}

			int iIndex;
			Record record;

            for (iIndex = 0; iIndex < records.Count; iIndex++)
			{
				// Each record's TrackId must match a track given to the constructor; otherwise the
				// lookup yields null and the Add on the next line throws.
				record = (Record)records[iIndex];
				((ArrayList)_records[record.TrackId]).Add(record);
			}
		}
	}
}
