/*
 * Looks up process relations through the Windows Toolhelp snapshot API and System.Diagnostics.
 * GetParentProcess scans a snapshot of all processes for the given ID and resolves the recorded
 * parent ID to a Process, while the existence checks wrap Process lookups. Errors are caught,
 * logged through DebugUtil with the caller's member, file and line, and turned into null or false.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
#nullable enable
namespace RaldaVio.Helpers
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// Sequential field layout mirroring the native PROCESSENTRY32 record that Process32First
        /// and Process32Next fill in. The executable name is a fixed inline buffer of 260
        /// characters, marshalled as a string.
        /// </summary>
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public Int32 pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szExeFile;
        }
        
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);
        
        [DllImport("kernel32.dll")]
        private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);
        
        [DllImport("kernel32.dll")]
        private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);
        
        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Asks CreateToolhelp32Snapshot for every process in the system; the process ID argument
        /// is ignored with this flag.
        /// </summary>
        private const uint TH32CS_SNAPPROCESS = 0x00000002;
        
        public static Process? GetParentProcess(Process process,
                                                [CallerMemberName] string caller = "",
                                                [CallerFilePath] string file = "",
                                                [CallerLineNumber] int sourceLineNumber = 0)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
                PROCESSENTRY32 processInfo = new PROCESSENTRY32();
                // The native calls require dwSize to be set to the structure's marshalled size
                // before the first call.
                processInfo.dwSize = (uint) Marshal.SizeOf(typeof(PROCESSENTRY32));
            
                if (Process32First(handle, ref processInfo))
                {
                    do
                    {
                        if (processInfo.th32ProcessID == process.Id)
                        {
                            // The parent ID is only a recorded number. If that process has exited,
                            // GetProcessById throws, which lands in the catch and yields null.
                            return Process.GetProcessById((int) processInfo.th32ParentProcessID);
                        }
                    } while (Process32Next(handle, ref processInfo));
                }
            }
            catch (Exception e)
            {
                DebugUtil.Log(e, "Failed get parent process!", true, caller: caller, file: file,
                              sourceLineNumber: sourceLineNumber);
            }
            finally
            {
                if (handle != IntPtr.Zero && handle != new IntPtr(-1))
                {
                    CloseHandle(handle);
                }
            }

            return null;
        }
        
        public static Process? GetParentProcessForCurrentProcess()
        {
            // The caller-info defaults are filled in here, so failures logged from this path name
            // this method rather than its caller.
            return GetParentProcess(Process.GetCurrentProcess());
        }
        
        public static bool IsProcessExist(string processName,
                                          [CallerMemberName] string caller = "",
                                           [CallerFilePath] string file = "",
                                           [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(processName))
                {
                    return false;
                }
                
                // GetProcessesByName matches the process name without the .exe extension.
                var processes = Process.GetProcessesByName(processName);
                return processes?.Length > 0;
            }
            catch (Exception e)
            {
                DebugUtil.Log(e, "Failed check if process exist by name!", true, caller: caller, file: file,
                              sourceLineNumber: sourceLineNumber);
            }

            return false;
        }
        
        public static bool IsProcessExist(int processPID,
                                          [CallerMemberName] string caller = "",
                                          [CallerFilePath] string file = "",
                                          [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // GetProcessById throws ArgumentException when no process has that ID, so a
                // missing process is logged as an error before false is returned.
                var processes = Process.GetProcessById(processPID);
                return processes != null;
            }
            catch (Exception e)
            {
                DebugUtil.Log(e, "Failed check if process exist by name!", true, caller: caller, file: file,
                              sourceLineNumber: sourceLineNumber);
            }
            return false;
        }
    }
}
