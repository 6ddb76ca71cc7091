/*
 * Holds a single flag that tells handlers whether sequences are running; it defaults to false.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Summary description for SequencesRunningEventArgs.
	/// </summary>
	internal class SequencesRunningEventArgs : EventArgs
	{

		private bool _bSequencesRunning;


		public SequencesRunningEventArgs()
		{
			_bSequencesRunning = false;
		}


		public SequencesRunningEventArgs( bool bSequencesRunning )
		{
			_bSequencesRunning = bSequencesRunning;
		}


		public bool SequencesRunning
		{
			get
			{
				return _bSequencesRunning;
			}
			set
			{
				_bSequencesRunning = value;
			}
		}	
	}
}
