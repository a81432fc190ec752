// Stand-in for the NCMB SDK's NCMBException: the error handed to a callback when the in-process store cannot do what was asked.
using System;

namespace NCMB
{
    public class NCMBException : Exception
    {
        public NCMBException(string message) : base(message)
        {
        }

        internal static NCMBException NotFound(string className, string objectId)
        {
            return new NCMBException("No data available: " + className + " " + objectId);
        }
    }
}
