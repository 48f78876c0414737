// Stand-in for the 7-Zip LZMA SDK's SevenZip.ICodeProgress (progress callback of the coders).
using System;

namespace SevenZip
{
    public interface ICodeProgress
    {
        /// <summary>
        /// inSize and outSize are the bytes read and written so far.
        /// </summary>
        void SetProgress(Int64 inSize, Int64 outSize);
    }
}
