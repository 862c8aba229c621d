namespace Talbevia.Reports.Core.Versioning
{
    public interface IIsInsiderChannel
    {
        /// <summary>
        /// True when this installation takes insider (pre-release) updates.
        /// </summary>
        bool IsInsider { get; }
    }
}
