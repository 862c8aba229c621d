using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace Talbevia.Reports.Core.ErrorHandling
{
    /// <summary>
    /// Excel's generic automation error (0x800A03EC), which Excel raises when a name, range or
    /// reference it is asked for does not exist.
    /// </summary>
    [Serializable]
    public class NameNotFoundComException : COMException
    {
        private const int NameNotFoundHResult = unchecked((int)0x800A03EC);

        public NameNotFoundComException()
            : base("The name was not found.", NameNotFoundHResult)
        {
        }

        protected NameNotFoundComException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
