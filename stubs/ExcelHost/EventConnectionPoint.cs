// Stand-in for the COM connection point of Excel's application events (AppEvents): where the add-ins advise their event sink.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace ExcelHost
{
    internal sealed class EventConnectionPoint : IConnectionPoint
    {
        private readonly HostApplication _application;
        private readonly Dictionary<int, object> _sinks = new Dictionary<int, object>();
        private int _nextCookie;

        public EventConnectionPoint(HostApplication application)
        {
            _application = application;
        }

        public IReadOnlyList<object> Sinks
        {
            get
            {
                lock (_sinks)
                {
                    return _sinks.OrderBy(s => s.Key).Select(s => s.Value).ToList();
                }
            }
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (_sinks)
            {
                pdwCookie = ++_nextCookie;
                _sinks.Add(pdwCookie, pUnkSink ?? throw new ArgumentNullException(nameof(pUnkSink)));
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (_sinks)
            {
                if (!_sinks.Remove(dwCookie))
                {
                    // CONNECT_E_NOCONNECTION
                    throw new System.Runtime.InteropServices.COMException("No connection with cookie " + dwCookie + ".", unchecked((int)0x80040200));
                }
            }
        }

        public void GetConnectionInterface(out Guid pIID) => pIID = typeof(Microsoft.Office.Interop.Excel.AppEvents).GUID;

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) => ppCPC = _application;

        public void EnumConnections(out IEnumConnections ppEnum) =>
            throw new NotSupportedException("The Excel stand-in does not implement IConnectionPoint.EnumConnections.");
    }
}
