using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// DISP_E_BADINDEX (0x8002000B): a COM collection was asked for an index or key it does not
    /// hold.
    /// </summary>
    [Serializable]
    public class BadIndexComException : COMException
    {
        private const int BadIndexHResult = unchecked((int)0x8002000B);

        public BadIndexComException()
            : base("Invalid index.", BadIndexHResult)
        {
        }

        protected BadIndexComException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
