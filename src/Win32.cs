/*
 * Wraps the Windows calls the snap-in uses in methods that report failure as false, null, an empty
 * string or an empty structure. It covers inbound message pipes, reading a string from a module
 * loaded as data, and the print spooler. Spooler methods open a handle with Open, call winspool
 * and always close the handle before returning. Variable-size results are read with two calls: the
 * first asks for the byte count, and the second fills a buffer of that size, which is freed before
 * returning. Structures mirror the Win32 layouts field for field, so their field order must not
 * change.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OPD_snapin
{
    /// <summary>
    /// The Windows API calls of the snap-in: the discovery pipe (kernel32), the driver's string
    /// table (kernel32, user32) and the print spooler (winspool.drv).
    /// </summary>
    public class Win32
    {
        /// <summary>
        /// CreateNamedPipe returns this value on failure, not IntPtr.Zero, so pipe callers must
        /// compare against it.
        /// </summary>
        public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        /// <summary>
        /// With Unicode sequential layout, each string field is a pointer to a wide string,
        /// matching the Win32 structure read at level 2.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PRINTER_INFO_2
        {
            public string pServerName;
            public string pPrinterName;
            public string pShareName;
            public string pPortName;
            public string pDriverName;
            public string pComment;
            public string pLocation;
            public IntPtr pDevMode;
            public string pSepFile;
            public string pPrintProcessor;
            public string pDatatype;
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public UInt32 Attributes;
            public UInt32 Priority;
            public UInt32 DefaultPriority;
            public UInt32 StartTime;
            public UInt32 UntilTime;
            public UInt32 Status;
            public UInt32 cJobs;
            public UInt32 AveragePPM;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DRIVER_INFO_3
        {
            public UInt32 cVersion;
            public string pName;
            public string pEnvironment;
            public string pDriverPath;
            public string pDataFile;
            public string pConfigFile;
            public string pHelpFile;
            /// <summary>
            /// This is a raw pointer because the dependent-file list is several null-terminated
            /// strings in a row; a string field would stop at the first one.
            /// </summary>
            public IntPtr pDependentFiles;
            public string pMonitorName;
            public string pDefaultDataType;
        }

        public enum PRINTER_ATTRIBUTES : uint
        {
            /// <summary>
            /// These bits are OR-ed into PRINTER_INFO_2.Attributes by ShareQueue.
            /// </summary>
            PRINTER_ATTRIBUTE_SHARED = 0x00000008,
            PRINTER_ATTRIBUTE_PUBLISHED = 0x00002000
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PRINTER_INFO_7
        {
            public string pszObjectGUID;
            public UInt32 dwAction;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PRINTER_DEFAULTS
        {
            public string pDatatype;
            public IntPtr pDevMode;
            public UInt32 DesiredAccess;
        }

        private const uint PIPE_ACCESS_INBOUND = 0x1;
        private const uint PIPE_TYPE_MESSAGE = 0x4;
        private const uint PIPE_READMODE_MESSAGE = 0x2;
        private const int ERROR_PIPE_CONNECTED = 535;
        private const int ERROR_IO_PENDING = 997;
        private const uint LOAD_LIBRARY_AS_DATAFILE = 0x2;
        private const uint PRINTER_ENUM_LOCAL = 0x2;
        private const uint PRINTER_ENUM_NAME = 0x8;
        private const uint SERVER_ACCESS_ADMINISTER = 0x1;
        private const uint PRINTER_ACCESS_USE = 0x8;
        private const uint PRINTER_ALL_ACCESS = 0x000F000C;
        private const uint DSPRINT_PUBLISH = 0x1;
        private const int DM_OUT_BUFFER = 2;
        private const int DM_IN_PROMPT = 4;

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", EntryPoint = "CreateNamedPipeW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr CreateNamedPipe(string lpName, uint dwOpenMode, uint dwPipeMode, uint nMaxInstances,
                uint nOutBufferSize, uint nInBufferSize, uint nDefaultTimeOut, IntPtr lpSecurityAttributes);
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool ConnectNamedPipe(IntPtr hNamedPipe, IntPtr lpOverlapped);
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool ReadFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr hObject);
            [DllImport("kernel32.dll", EntryPoint = "LoadLibraryExW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool FreeLibrary(IntPtr hModule);
            [DllImport("user32.dll", EntryPoint = "LoadStringW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int LoadString(IntPtr hInstance, uint uID, StringBuilder lpBuffer, int nBufferMax);

            [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool ClosePrinter(IntPtr hPrinter);
            [DllImport("winspool.drv", EntryPoint = "EnumPrintersW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool EnumPrinters(uint Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, out uint pcbNeeded, out uint pcReturned);
            [DllImport("winspool.drv", EntryPoint = "EnumPrinterDriversW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool EnumPrinterDrivers(string pName, string pEnvironment, uint Level, IntPtr pDriverInfo, uint cbBuf, out uint pcbNeeded, out uint pcReturned);
            [DllImport("winspool.drv", EntryPoint = "GetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool GetPrinter(IntPtr hPrinter, uint Level, IntPtr pPrinter, uint cbBuf, out uint pcbNeeded);
            [DllImport("winspool.drv", EntryPoint = "SetPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool SetPrinter(IntPtr hPrinter, uint Level, IntPtr pPrinter, uint Command);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool DeletePrinter(IntPtr hPrinter);
            [DllImport("winspool.drv", EntryPoint = "GetPrinterDataW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern uint GetPrinterData(IntPtr hPrinter, string pValueName, out uint pType, byte[] pData, uint nSize, out uint pcbNeeded);
            [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern bool XcvData(IntPtr hXcv, string pszDataName, IntPtr pInputData, uint cbInputData,
                byte[] pOutputData, uint cbOutputData, out uint pcbOutputNeeded, out uint pdwStatus);
            [DllImport("winspool.drv", SetLastError = true)]
            public static extern bool PrinterProperties(IntPtr hWnd, IntPtr hPrinter);
            [DllImport("winspool.drv", EntryPoint = "DocumentPropertiesW", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
        }

        #region Pipe
        /// <summary>An inbound message-mode pipe \\.\pipe\name with one instance.</summary>
        public static IntPtr CreateNamedPipe(string name)
        {
            // One instance, 512-byte buffers each way, and the server can only read; clients write
            // whole messages.
            return NativeMethods.CreateNamedPipe(@"\\.\pipe\" + name, PIPE_ACCESS_INBOUND,
                PIPE_TYPE_MESSAGE | PIPE_READMODE_MESSAGE, 1, 512, 512, 0, IntPtr.Zero);
        }

        /// <summary>Waits for a client; nonzero once one is connected, as Windows reports it.</summary>
        public static int ConnectNamedPipe(IntPtr handle)
        {
            // With no overlapped structure, the call blocks until a client connects.
            // ERROR_PIPE_CONNECTED means a client came in before this call, which also counts as
            // connected.
            if (NativeMethods.ConnectNamedPipe(handle, IntPtr.Zero) || Marshal.GetLastWin32Error() == ERROR_PIPE_CONNECTED)
                return 1;
            return 0;
        }

        /// <summary>One message of at most size bytes; null at the end of the pipe or on error.</summary>
        public static byte[] ReadFile(IntPtr handle, int size)
        {
            // In message mode, a message longer than size makes ReadFile fail, so it also yields
            // null.
            byte[] buffer = new byte[size];
            uint read;
            if (!NativeMethods.ReadFile(handle, buffer, (uint)size, out read, IntPtr.Zero) || read == 0)
                return null;
            // Trims to the bytes read: with size 512 and a 40-byte message, a 40-byte array is
            // returned.
            Array.Resize(ref buffer, (int)read);
            return buffer;
        }

        public static bool CloseWin32Handle(IntPtr handle)
        {
            return NativeMethods.CloseHandle(handle);
        }
        #endregion

        public static string LoadString(string file, uint id)
        {
            // Loading as a data file maps the module's resources without running its code.
            IntPtr module = NativeMethods.LoadLibraryEx(file, IntPtr.Zero, LOAD_LIBRARY_AS_DATAFILE);
            if (module == IntPtr.Zero)
                return string.Empty;
            StringBuilder text = new StringBuilder(512);
            // A string longer than the 512-character buffer comes back truncated; a missing id
            // gives 0 and so an empty string.
            int length = NativeMethods.LoadString(module, id, text, text.Capacity);
            NativeMethods.FreeLibrary(module);
            return length > 0 ? text.ToString() : string.Empty;
        }

        #region Spooler
        /// <summary>The spooler's name of a print server: null for this machine.</summary>
        private static string ServerName(string server)
        {
            // Null, an empty string or this machine's exact name (compared case-sensitively) gives
            // null, which the spooler calls treat as the local machine.
            if (string.IsNullOrEmpty(server) || server == Environment.MachineName)
                return null;
            // "HOST" becomes "\\HOST", and "\\HOST" is left as it is.
            return server.StartsWith(@"\\") ? server : @"\\" + server;
        }

        /// <summary>
        /// Returns IntPtr.Zero on failure, which every caller checks. The caller owns the handle
        /// and must pass it to ClosePrinter.
        /// </summary>
        private static IntPtr Open(string name, uint access)
        {
            PRINTER_DEFAULTS defaults = new PRINTER_DEFAULTS();
            defaults.DesiredAccess = access;
            IntPtr handle;
            if (!NativeMethods.OpenPrinter(name, out handle, ref defaults))
                return IntPtr.Zero;
            return handle;
        }

        /// <summary>Whether the print server runs on a 64-bit architecture.</summary>
        public static bool Is64Bit(string server)
        {
            // With a null name, the handle refers to the local print server itself, not to a
            // queue.
            IntPtr handle = Open(ServerName(server), SERVER_ACCESS_ADMINISTER);
            if (handle == IntPtr.Zero)
                return false;
            byte[] data = new byte[256];
            uint type, needed;
            uint result = NativeMethods.GetPrinterData(handle, "Architecture", out type, data, (uint)data.Length, out needed);
            NativeMethods.ClosePrinter(handle);
            // needed is the byte count written, so the value is decoded as UTF-16 text of exactly
            // that length. A failed or oversized read gives a nonzero result and so false.
            return result == 0 && Encoding.Unicode.GetString(data, 0, (int)needed).Contains(OPD_snapin.Properties.Resources.BIT_64);
        }

        /// <summary>Reads the array of structures that an Enum call writes; null on failure.</summary>
        private delegate bool EnumCall(IntPtr buffer, uint size, out uint needed, out uint returned);

        private static T[] Enumerate<T>(EnumCall call)
        {
            uint needed, returned;
            // The first call has no buffer; its failure is expected, and only the byte count it
            // reports is used.
            call(IntPtr.Zero, 0, out needed, out returned);
            // At least one byte is allocated, so a count of 0 (nothing to list) still gives a
            // valid buffer.
            IntPtr buffer = Marshal.AllocHGlobal((int)Math.Max(needed, 1));
            try
            {
                if (!call(buffer, needed, out needed, out returned))
                    return null;
                // Zero entries give an empty array, not null; null comes only from a failed second
                // call.
                T[] items = new T[returned];
                for (int i = 0; i < returned; i++)
                    items[i] = (T)Marshal.PtrToStructure(new IntPtr(buffer.ToInt64() + i * Marshal.SizeOf(typeof(T))), typeof(T));
                return items;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        public static DRIVER_INFO_3[] GetPrinterDrivers(string server)
        {
            return Enumerate<DRIVER_INFO_3>(delegate(IntPtr buffer, uint size, out uint needed, out uint returned)
            {
                // The environment "all" lists the drivers of every architecture installed on the
                // server, each as a level-3 structure.
                return NativeMethods.EnumPrinterDrivers(ServerName(server), "all", 3, buffer, size, out needed, out returned);
            });
        }

        public static PRINTER_INFO_2[] GetPrintQueues(string server)
        {
            // The name is worked out once, so both enumeration calls use the same flags.
            string name = ServerName(server);
            return Enumerate<PRINTER_INFO_2>(delegate(IntPtr buffer, uint size, out uint needed, out uint returned)
            {
                // The local machine is listed with PRINTER_ENUM_LOCAL and a null name; a remote
                // server is listed with PRINTER_ENUM_NAME and its "\\server" name.
                return NativeMethods.EnumPrinters(name == null ? PRINTER_ENUM_LOCAL : PRINTER_ENUM_NAME, name, 2, buffer, size, out needed, out returned);
            });
        }

        /// <summary>The queue's settings; an empty structure when the queue cannot be read.</summary>
        public static PRINTER_INFO_2 GetPrinterInfo2(string printername)
        {
            PRINTER_INFO_2 info = new PRINTER_INFO_2();
            IntPtr handle = Open(printername, PRINTER_ACCESS_USE);
            if (handle == IntPtr.Zero)
                return info;
            uint needed;
            // This call is only for the size; on failure, needed stays small and the second call
            // fails, leaving the empty structure.
            NativeMethods.GetPrinter(handle, 2, IntPtr.Zero, 0, out needed);
            IntPtr buffer = Marshal.AllocHGlobal((int)Math.Max(needed, 1));
            // When the read fails, every string in info stays null. RenameQueue and ShareQueue
            // test pPortName for null to spot this.
            if (NativeMethods.GetPrinter(handle, 2, buffer, needed, out needed))
                info = (PRINTER_INFO_2)Marshal.PtrToStructure(buffer, typeof(PRINTER_INFO_2));
            Marshal.FreeHGlobal(buffer);
            NativeMethods.ClosePrinter(handle);
            // The pointers into the freed buffer are not handed on: null keeps them as they are.
            info.pDevMode = IntPtr.Zero;
            info.pSecurityDescriptor = IntPtr.Zero;
            return info;
        }

        private static bool Set(string printername, uint level, object info)
        {
            // Writing settings needs full access to the queue; a handle that can't be opened gives
            // false before anything is changed.
            IntPtr handle = Open(printername, PRINTER_ALL_ACCESS);
            if (handle == IntPtr.Zero)
                return false;
            IntPtr buffer = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            // The buffer is fresh, so there are no old contents to release (false).
            Marshal.StructureToPtr(info, buffer, false);
            // The error code is read only when SetPrinter fails. The spooler can do a level-7
            // publish in the background and report ERROR_IO_PENDING, which counts as success.
            bool result = NativeMethods.SetPrinter(handle, level, buffer, 0) || Marshal.GetLastWin32Error() == ERROR_IO_PENDING;
            // Frees the unmanaged copies of the strings that StructureToPtr made, before the
            // buffer itself is freed.
            Marshal.DestroyStructure(buffer, info.GetType());
            Marshal.FreeHGlobal(buffer);
            NativeMethods.ClosePrinter(handle);
            return result;
        }

        public static bool SetPrinterInfo2(string printername, PRINTER_INFO_2 info)
        {
            return Set(printername, 2, info);
        }

        public static bool DeletePrinter(string printername)
        {
            IntPtr handle = Open(printername, PRINTER_ALL_ACCESS);
            if (handle == IntPtr.Zero)
                return false;
            // The queue is removed once the last handle to it is closed, which is why ClosePrinter
            // still follows.
            bool result = NativeMethods.DeletePrinter(handle);
            NativeMethods.ClosePrinter(handle);
            return result;
        }

        public static bool RenameQueue(string printername, string newname)
        {
            // Only the name is changed; all other settings are written back as they were read,
            // under the old name's handle.
            PRINTER_INFO_2 info = GetPrinterInfo2(printername);
            info.pPrinterName = newname;
            // A null port means the settings couldn't be read, so nothing is written and false is
            // returned.
            return info.pPortName != null && SetPrinterInfo2(printername, info);
        }

        public static bool ShareQueue(string printername, string sharename)
        {
            PRINTER_INFO_2 info = GetPrinterInfo2(printername);
            info.pShareName = sharename;
            // OR keeps the queue's other attribute bits, such as published, as they are.
            info.Attributes |= (UInt32)PRINTER_ATTRIBUTES.PRINTER_ATTRIBUTE_SHARED;
            return info.pPortName != null && SetPrinterInfo2(printername, info);
        }

        /// <summary>Publishes the queue in the directory (level 7).</summary>
        public static bool PublishQueue(string printername)
        {
            PRINTER_INFO_7 info = new PRINTER_INFO_7();
            info.dwAction = DSPRINT_PUBLISH;
            return Set(printername, 7, info);
        }

        /// <summary>The host address of a Standard TCP/IP port; empty for any other port.</summary>
        public static string GetTcpIpPortAddress(string portname)
        {
            // ",XcvPort <name>" opens the port monitor's data interface for that port on the local
            // server.
            IntPtr handle = Open(",XcvPort " + portname, SERVER_ACCESS_ADMINISTER);
            if (handle == IntPtr.Zero)
                return string.Empty;
            byte[] data = new byte[512];
            uint needed, status;
            // "HostAddress" asks the port for its host; a status other than 0 means the port
            // doesn't answer that query.
            bool result = NativeMethods.XcvData(handle, "HostAddress", IntPtr.Zero, 0, data, (uint)data.Length, out needed, out status);
            NativeMethods.ClosePrinter(handle);
            if (!result || status != 0)
                return string.Empty;
            // needed counts bytes including the terminating null: 20 bytes decode to 10
            // characters, and TrimEnd leaves 9.
            return Encoding.Unicode.GetString(data, 0, (int)needed).TrimEnd('\0');
        }

        public static bool OpenPrinterProperties(string printername)
        {
            IntPtr handle = Open(printername, PRINTER_ALL_ACCESS);
            if (handle == IntPtr.Zero)
                return false;
            // With no owner window, the printer's properties dialog is modal on its own and the
            // call returns when it closes.
            bool result = NativeMethods.PrinterProperties(IntPtr.Zero, handle);
            NativeMethods.ClosePrinter(handle);
            return result;
        }

        public static bool OpenDocumentProperties(string printername)
        {
            IntPtr handle = Open(printername, PRINTER_ACCESS_USE);
            if (handle == IntPtr.Zero)
                return false;
            // A mode of 0 only returns the size of the DEVMODE buffer the driver needs; 0 or less
            // means the driver gave no size.
            int size = NativeMethods.DocumentProperties(IntPtr.Zero, handle, printername, IntPtr.Zero, IntPtr.Zero, 0);
            bool result = false;
            if (size > 0)
            {
                IntPtr devmode = Marshal.AllocHGlobal(size);
                // DM_IN_PROMPT shows the document settings dialog and DM_OUT_BUFFER writes the
                // result into devmode. Any positive return counts as true.
                result = NativeMethods.DocumentProperties(IntPtr.Zero, handle, printername, devmode, IntPtr.Zero, DM_OUT_BUFFER | DM_IN_PROMPT) > 0;
                Marshal.FreeHGlobal(devmode);
            }
            NativeMethods.ClosePrinter(handle);
            return result;
        }
        #endregion
    }
}
