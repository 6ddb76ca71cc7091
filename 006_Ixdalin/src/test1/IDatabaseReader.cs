/*
 * Declares a reader taking an ITimeInterval, which binds to test1.ITimeInterval because the
 * enclosing namespace is searched before using directives; Files is an untyped ArrayList.
 */
using System.Collections;
using Ixdalin.VideoSDK.MediaDatabase;

namespace test1
{
    public interface IDatabaseReader
    {
        void readDatabase(ITimeInterval interval);
        ArrayList Files { get;}
    }
}
