// Stand-in for the pendant SDK's GeneralException: an exception whose HResult is the error code
// that the thrower sets.
using System;

namespace DRAVEVIO.Robotics
{
    public class GeneralException : Exception
    {
        public GeneralException(string message, int hResult) : base(message)
        {
            HResult = hResult;
        }

        public GeneralException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
