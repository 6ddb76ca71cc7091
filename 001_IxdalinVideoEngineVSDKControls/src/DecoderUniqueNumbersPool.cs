/*
 * Keeps a process-wide map from camera key to an integer unique number. It raises the static
 * Changed event, with a null sender, for each entry added. Entries come in one at a time through
 * Add or in bulk from a text list through SetCameraUniqueNumbers, and UniqueNumberEventArgs
 * carries the key and number to listeners.
 */
using System;
using System.Collections.Generic;

namespace Ixdalin.VideoEngine.VSDKControls
{
    internal static class DecoderUniqueNumbersPool
    {
        private static Dictionary<string, int> _cameraUniqueNumbers;
        
        static DecoderUniqueNumbersPool()
        {
            _cameraUniqueNumbers = new Dictionary<string, int>();
        }

        internal static bool ContainsKey(string sKey)
        {
            return _cameraUniqueNumbers.ContainsKey(sKey);                
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key before the event fires, so Changed is raised
        /// only for entries that were stored.
        /// </summary>
        internal static void Add(string sKey, int iUniqueNo)
        {
            _cameraUniqueNumbers.Add(sKey, iUniqueNo);
            OnChanged(new UniqueNumberEventArgs(sKey, iUniqueNo));
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown key, so callers check ContainsKey first.
        /// </summary>
        internal static int Get(string sKey)
        {
            return _cameraUniqueNumbers[sKey];
        }

        /// <summary>
        /// Parses comma-separated key--number pairs; "cam1--5, cam2--7" stores cam1=5 and cam2=7.
        /// Entries that do not split into exactly two non-empty parts, such as cam3-- or a--b--c,
        /// are skipped. Keys already present keep their numbers, and a null list does nothing.
        /// </summary>
        internal static void SetCameraUniqueNumbers(string sUniqueNumbers)
        {
            if (sUniqueNumbers == null)
            {
                return;
            }

            string[] entries = sUniqueNumbers.Split(new char[] { ',' });
            string[] parts;

            foreach (string str in entries)
            {
                parts = str.Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                {
                    parts[0] = parts[0].Trim();
                    parts[1] = parts[1].Trim();

                    if (!_cameraUniqueNumbers.ContainsKey(parts[0]))
                    {
                        // A number that is not numeric or overflows is skipped silently. An
                        // exception thrown by a Changed handler, after the entry is stored, is
                        // swallowed here as well.
                        try
                        {
                            _cameraUniqueNumbers.Add(parts[0], Convert.ToInt32(parts[1]));
                            OnChanged(new UniqueNumberEventArgs(parts[0], _cameraUniqueNumbers[parts[0]]));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        internal static event UniqueNumberEventHandler Changed;
        private static void OnChanged(UniqueNumberEventArgs e)
        {
            if (Changed != null)
            {
                Changed(null, e);
            } 
        }
    }


    internal class UniqueNumberEventArgs : EventArgs
    {
        private string _sCameraKey;
        private int _iUniqueNo;

        public UniqueNumberEventArgs()
        {
            _sCameraKey = null;
            _iUniqueNo = 0;
        }

        public UniqueNumberEventArgs(string sCameraKey, int iUniqueNo)
        {
            _sCameraKey = sCameraKey;
            _iUniqueNo = iUniqueNo;
        }

        public string CameraKey
        {
            get
            {
                return _sCameraKey;
            }
            set
            {
                _sCameraKey = value;
            }
        }

        public int UniqueNo
        {
            get
            {
                return _iUniqueNo;
            }
            set
            {
                _iUniqueNo = value;
            }
        }
    }
}
