using System.Runtime.InteropServices;

namespace Talbevia.Reports.Core.ResourceManagement
{
    public class ReleaseComObjectScope : ManagedDisposableBase, IReleaseComObjectScope
    {
        private readonly object _comObject;

        public ReleaseComObjectScope(object comObject)
        {
            _comObject = comObject;
        }

        /// <summary>
        /// Anything that is not a COM object (null, a managed test double) is left alone.
        /// </summary>
        protected override void OnDispose()
        {
            if (_comObject != null && Marshal.IsComObject(_comObject))
                Marshal.ReleaseComObject(_comObject);
        }
    }
}
