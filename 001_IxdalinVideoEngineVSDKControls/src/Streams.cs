/*
 * Keeps an ordered list of stream source strings for each video input, addressed by 1-based input
 * and stream numbers. The constructor creates one empty list per input. AddStream, ChangeStream
 * and RemoveStream edit those lists in place, and the indexer returns a copy.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.VideoEngine.VSDKControls
{
    /// <summary>
    /// Class stores the stream sources of each video input.
    /// </summary>
    internal class Streams
    {
        private List<List<string>> _videoInputStreams;

        internal Streams(int iVideoInputs)
        {
            _videoInputStreams = new List<List<string>>(iVideoInputs);
            for (int iInput = 0; iInput < iVideoInputs; iInput++)
            {
                List<string> streams = new List<string>();
                _videoInputStreams.Add(streams);
            }
        }

        /// <summary>
        /// Gets a copy of the stream sources of a video input (1-based).
        /// </summary>
        /// <param name="iVideoInput">Video input.</param>
        internal List<string> this[int iVideoInput]
        {
            get
            {
                List<string> streams = _videoInputStreams[iVideoInput - 1];
                string[] copy = new string[streams.Count];
                streams.CopyTo(copy);
                return new List<string>(copy);
            }
        }

        internal void AddStream(int iVideoInput, int iStream, string sStream)
        {
            List<string> streams = _videoInputStreams[iVideoInput - 1];
            // Pads with empty strings until the list holds iStream entries, then writes sStream
            // into the last slot; if that slot already exists, nothing changes. Example: with one
            // stream and iStream 3, the list becomes [first, "", sStream].
            while (streams.Count < iStream)
            {
                streams.Add("");
                if (streams.Count == iStream)
                {
                    streams[iStream - 1] = sStream;
                }
            }
        }

        internal void RemoveStream(int iVideoInput, int iStream)
        {
            List<string> streams = _videoInputStreams[iVideoInput - 1];
            if (streams.Count >= iStream)
            {
                // Removes the given stream and every stream after it. With four streams and
                // iStream 2, RemoveRange(1, 3) leaves only the first.
                streams.RemoveRange(iStream - 1, streams.Count - iStream + 1);
            }
        }

        internal void ChangeStream(int iVideoInput, int iStream, string sStream)
        {
            List<string> streams = _videoInputStreams[iVideoInput - 1];
            // Only an existing slot is replaced; a stream number past the end is ignored.
            if (streams.Count >= iStream)
            {
                streams[iStream - 1] = sStream;
            }
        }
    }
}
