/*
 * Wraps a StringCollection behind an indexer, Count and Add for COM clients. The collection
 * constructor keeps the caller's collection itself, so changes made through either reference show
 * in both. Add returns the new item's index.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace Ixdalin.VideoEngine.VSDKControls
{
    [ComSourceInterfaces(typeof(IStringComArray))]
    public class StringComArray
    {
        private StringCollection _strings;

        public StringComArray()
        {
            _strings = new StringCollection();
        }

        public StringComArray(StringCollection coll)
        {
            _strings = coll;
        }

        public string this[int i]
        {
            get { return _strings[i]; }
            set { _strings[i] = value; }
        }

        public int Count
        {
            get { return _strings.Count; }
        }

        public Int32 Add(String value)
        {
            return _strings.Add(value);
        }
    }
}
