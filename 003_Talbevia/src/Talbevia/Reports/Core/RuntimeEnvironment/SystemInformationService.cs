using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Talbevia.Reports.Core.RuntimeEnvironment
{
    public class SystemInformationService : ISystemInformation
    {
        private const ushort ImageFileMachineArm = 0x01c0;
        private const ushort ImageFileMachineArmNt = 0x01c4;
        private const ushort ImageFileMachineArm64 = 0xaa64;

        private readonly Lazy<bool> _isRunningOnArmProcessor = new Lazy<bool>(DetectArmProcessor);

        public bool IsRunningOnArmProcessor() => _isRunningOnArmProcessor.Value;

        private static bool DetectArmProcessor()
        {
            // An emulated x86/x64 process is told the emulated architecture by the usual APIs;
            // IsWow64Process2 (Windows 10 1709+) reports the native machine instead.
            try
            {
                if (IsWow64Process2(Process.GetCurrentProcess().Handle, out _, out var nativeMachine))
                {
                    return nativeMachine == ImageFileMachineArm64
                           || nativeMachine == ImageFileMachineArm
                           || nativeMachine == ImageFileMachineArmNt;
                }
            }
            catch (Exception e) when (e is EntryPointNotFoundException || e is DllNotFoundException)
            {
                // Older Windows, or not Windows at all.
            }

            var architecture = RuntimeInformation.OSArchitecture;
            return architecture == Architecture.Arm || architecture == Architecture.Arm64;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool IsWow64Process2(IntPtr process, out ushort processMachine, out ushort nativeMachine);
    }
}
