namespace Talbevia.Reports.Core.RuntimeEnvironment
{
    public interface ISystemInformation
    {
        /// <summary>
        /// True on an ARM machine, also when this process runs under x86/x64 emulation there.
        /// </summary>
        bool IsRunningOnArmProcessor();
    }
}
