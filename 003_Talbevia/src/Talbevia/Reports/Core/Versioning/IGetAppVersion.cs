namespace Talbevia.Reports.Core.Versioning
{
    public interface IGetAppVersion
    {
        /// <summary>
        /// The add-in version and the process bitness, e.g. "7.1.847.25293 (64-bit)".
        /// </summary>
        string VersionWithBitness { get; }

        /// <summary>
        /// As VersionWithBitness, with the update channel, e.g. "7.1.847.25293 (64-bit, Insider)".
        /// </summary>
        string VersionWithBitnessAndChannel { get; }
    }
}
