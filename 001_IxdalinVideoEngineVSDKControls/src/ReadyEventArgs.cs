/*
 * Carries the outcome of a readiness wait: separate Timeout and Failed flags and an integer Value,
 * all mutable. The parameterless constructor sets false, false and 0, and the other constructor
 * sets all three, so both flags can be true at once.
 */
using System;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal class ReadyEventArgs : EventArgs
    {
        private bool _bTimeout;
        private bool _bFailed;
        private int _iValue;       

        public ReadyEventArgs()
        {
            _bTimeout = false;
            _bFailed = false;
            _iValue = 0;
        }

        public ReadyEventArgs(bool bTimeout, bool bFailed, int iValue)
        {
            _bTimeout = bTimeout;
            _bFailed = bFailed;
            _iValue = iValue;
        }

        public bool Timeout
        {
            get
            {
                return _bTimeout;
            }
            set
            {
                _bTimeout = value;
            }
        }

        public bool Failed
        {
            get
            {
                return _bFailed;
            }
            set
            {
                _bFailed = value;
            }
        }

        public int Value
        {
            get
            {
                return _iValue;
            }
            set
            {
                _iValue = value;
            }
        }
    }
}
