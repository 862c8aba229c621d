namespace Talbevia.Reports.Core.Logging
{
    public interface IDebugLogger
    {
        /// <summary>
        /// Writes one line of diagnostic output. Without args the message is written as is;
        /// with args it is a composite format string.
        /// </summary>
        void WriteLine(string format, params object[] args);
    }
}
