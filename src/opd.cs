/*
 * Manages printer discovery, driver lookup and print queue changes, one instance per server name,
 * with instances cached and shared. Discovery runs on a background thread. It creates a named
 * pipe, starts a reader thread on it, and runs the driver manager executable found beside the
 * installed driver with the pipe name on its command line. The reader raises PrinterFound for each
 * record, and the discovery thread raises DiscoveryComplete at the end, so both events fire off
 * the UI thread. The driver manager path, the UI data strings and queue creation all depend on
 * OPDPath, which picks the installed driver that matches the server's bitness.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.ManagementConsole;
using System.Runtime.InteropServices;
using OPD_snapin.Properties;
using System.Security;

namespace OPD_snapin
{
	public class OPD
	{
		/// <summary>
		/// Holds every instance created by GetOPD. Nothing in this class removes entries, so an
		/// instance lasts as long as the process.
		/// </summary>
		private static ArrayList m_OPDList = new ArrayList();
		private string m_Server = "";
		private string m_Path = "";
		/// <summary>
		/// Valid only while DoDiscovery holds the lock. The reader thread uses it, and it is reset
		/// to INVALID_HANDLE_VALUE once the handle is closed.
		/// </summary>
		private IntPtr m_hReadPipe = Win32.INVALID_HANDLE_VALUE;
		private string m_PipeName = "";

		private OPD(string server)
		{
			m_Server = server;
		}

		/// <summary>
		/// Matches by exact, case-sensitive string equality, so "SRV" and "srv" get separate
		/// instances. A miss creates a new instance and caches it.
		/// </summary>
		public static OPD GetOPD(string server)
		{
			foreach(OPD opd in m_OPDList)
			{
				if(opd.Server == server)
					return opd;
			}
			OPD new_opd = new OPD(server);
			m_OPDList.Add(new_opd);
			return new_opd;
		}

		/// <summary>
		/// Filled from one pipe record in ReadFromPipe. That method leaves share, publish and
		/// ipv6_address at their defaults and gives attached_queues an empty list.
		/// </summary>
		public struct PrinterInfo 
		{ 
			public PrinterType type; 
			public UInt32  model_id;
			public String name;
			public String model;
			public String location;
			public String ipv4_address;
			public String ipv6_address;
			public Boolean share;
			public Boolean publish;
			public ArrayList attached_queues;
		}

		public struct PrinterAction
		{
			public PrinterActionType Type;
			public PrinterInfo Printer;
			public Win32.PRINTER_INFO_2 Queue;
			public Object Data;
		}

		public enum PDLs : byte { PCL5 = 1, PCLXL, PS3 };
		/// <summary>
		/// The values are distinct bits, so a cast record type can combine them, e.g. 3 for AD plus
		/// Queue.
		/// </summary>
		public enum PrinterType : UInt32 { AD = 0x1, Queue = 0x2, Network = 0x4 };
		public enum PrinterActionType : int { SaveSettings, TransferSettings, CreateQueue, ShareQueue,
											  PublishQueue, DeleteQueue, RenameQueue, UnshareQueue };
		private struct DiscoveryInfo
		{
			public OPD opd;
			public IntPtr hWnd;
			public string searchpattern;
		}
		/// <summary>
		/// Bit flags kept in the registry PROTOCOLS value. All is 7, which is the default when the
		/// value is missing.
		/// </summary>
		public enum DiscoveryProtocols : int { LDAP = 1, MSRPRN = 2, SNMP = 4, All = LDAP | MSRPRN | SNMP };
	
		// events and delegates
		public delegate void PrinterFoundHandler(PrinterFoundEventArgs e);
		public class PrinterFoundEventArgs
		{
			public PrinterInfo Printer;
		}
		public event PrinterFoundHandler PrinterFound;

		public delegate void DiscoveryCompletedHandler();
		public event DiscoveryCompletedHandler DiscoveryComplete;

		// system and shared resources
		private Process m_DiscoverProcess = null;
		private Thread m_DiscoverThread = null;
		private Boolean m_Is64bit;

		// discovery process
		private static void DoDiscovery(object o)
		{
			// The lock is on the instance itself, so discoveries for different servers can run at
			// the same time.
			DiscoveryInfo info = (DiscoveryInfo)o;
			OPD opd = info.opd;
			// run only one discovery: one started while another runs does nothing and reports nothing
			if(Monitor.TryEnter(opd))
			{
				// find name for pipe
				opd.m_PipeName = Guid.NewGuid().ToString();
				// Only the first 15 characters are kept, and in the default GUID text these
				// include two hyphens that become '0'. For example, 1a2b3c4d-5e6f-7... gives
				// 1a2b3c4d05e6f07.
				opd.m_PipeName = opd.m_PipeName.Replace('-','0');
				opd.m_PipeName = opd.m_PipeName.Replace('{','1');
				opd.m_PipeName = opd.m_PipeName.Replace('}','1');
				// max 64 chars for pipe name
				opd.m_PipeName = opd.m_PipeName.Substring(0,15);
	
				// 1. create pipe
				opd.m_hReadPipe = Win32.CreateNamedPipe(Resources.PIPE_PREFIX+opd.m_PipeName);
				// If the pipe cannot be created, no process runs and no printer is reported, but
				// DiscoveryComplete is still raised below.
				if(opd.m_hReadPipe != Win32.INVALID_HANDLE_VALUE)
				{
					// 2. create read pipe thread
					opd.m_DiscoverThread = new Thread(new ParameterizedThreadStart(ReadFromPipe));
					// The reader starts before the helper process so that it can already be
					// waiting for the connection when the process opens the pipe.
					opd.m_DiscoverThread.Start(opd);
					// 3. run driver manager process with discover command line
					// driver manager path
					string command_line = string.Empty;
					// An empty pattern uses the short format, which gets only the pipe name.
					// Otherwise the pattern is passed as a second argument.
					if(info.searchpattern == string.Empty)
						command_line = string.Format(Resources.OPD_G0_MODE_PARAM_SHORT, opd.m_PipeName);
					else
						command_line = string.Format(Resources.OPD_G0_MODE_PARAM, opd.m_PipeName, info.searchpattern);
					// An exception while resolving the path is shown to the user and leaves path
					// empty, which skips starting the process.
					string path = string.Empty;
					try
					{
						path = opd.DriverManagerPath;
					}
					catch(Exception e)
					{
						MessageBox.Show(e.ToString());
					}
					try
					{
						// Blocks this thread, and so keeps the lock held, until the helper exits.
						// There is no timeout.
						if(path != string.Empty)
						{
							opd.m_DiscoverProcess = Process.Start(path,command_line);
							opd.m_DiscoverProcess.WaitForExit();
						}
					}
					catch(Exception e)
					{
						MessageBox.Show(e.ToString());
					}
					// The process has exited or failed to start at this point; a later discovery can
					// run once the lock is released below.
					opd.m_DiscoverProcess = null;
					try
					{
						// The reader first gets the printers that the process wrote before it exited.
						// One still blocked after that (the process never connected) is aborted
						// before the handle is closed, so it does not read a closed or reused handle.
						if(!opd.m_DiscoverThread.Join(5000))
							opd.m_DiscoverThread.Abort();
					}
					catch
					{}
					// Cleared so the next run on this instance starts with no old thread reference
					// or pipe name.
					opd.m_DiscoverThread = null;
					opd.m_PipeName = string.Empty;
					// 4. close the read pipe and notify
					Win32.CloseWin32Handle(opd.m_hReadPipe);
					opd.m_hReadPipe = Win32.INVALID_HANDLE_VALUE;
				}
				// The lock is released before the completion event, so a handler can start a new
				// discovery that is able to take the lock.
				Monitor.Exit(opd);
				// notify that the process is done
				DiscoveryCompletedHandler DiscoveryComplete = opd.DiscoveryComplete;
				if(DiscoveryComplete != null)
					DiscoveryComplete();
			}
		}
		/// <summary>
		/// Runs on its own thread and reports printers until ReadFile returns null, which ends the
		/// loop.
		/// </summary>
		private static void ReadFromPipe(object o)
		{
			OPD opd = (OPD)o;
			// Waits for the helper process to connect; a nonzero return means connected, as
			// Windows reports it. Otherwise nothing is reported and the thread simply ends.
			if(Win32.ConnectNamedPipe(opd.m_hReadPipe) != 0)
			{
				// Each read of up to 512 bytes is handled as exactly one printer record, so a
				// record must arrive in a single read.
				byte[] buffer = Win32.ReadFile(opd.m_hReadPipe,512);
				while(buffer !=null)
				{
					String s = System.Text.Encoding.Unicode.GetString(buffer);
					// Fields are split on the character with code 255 and on line breaks. Index 5
					// is skipped and index 6 is the IPv4 address, so a record needs at least seven
					// fields.
					String[] info = s.Split(new Char[] { Convert.ToChar(255) , '\n', '\r' });
					// extract information
					PrinterInfo printer = new PrinterInfo();
					// Fields 0 and 4 must parse as unsigned decimal integers. Otherwise Convert
					// throws, and nothing in this method catches it.
					printer.type = (PrinterType)Convert.ToUInt32(info[0]);
					printer.name = info[1];
					printer.model = info[2];
					printer.location = info[3];
					printer.model_id = Convert.ToUInt32(info[4]);
					printer.ipv4_address = info[6];
					printer.attached_queues = new ArrayList();
					// The delegate is copied to a local before it is invoked. It is called on the
					// pipe thread, not the UI thread, and only when a handler is attached.
					PrinterFoundHandler PrinterFound = opd.PrinterFound;
					PrinterFoundEventArgs e = new PrinterFoundEventArgs();
					e.Printer = printer;
					if(PrinterFound != null)
						PrinterFound(e);
					buffer = Win32.ReadFile(opd.m_hReadPipe,512);
				}
			}
		}

		// properties
        public string Server
        {
            get
            {
                return m_Server;
            }
        }

		private string Server_For_API
		{
			get
			{
				// This is an ordinal, case-sensitive match. When it matches, the Win32 helpers get
				// an empty server name instead.
				if (m_Server == Environment.MachineName)
				{
					return string.Empty;
				}
				return m_Server;
			}
		}
		public Boolean Is64Bit
		{
			get
			{
				return Win32.Is64Bit(Server_For_API);
			}
		}
		#region Properties
		public String SNMPCommunity
		{
			get
			{
				// These settings are read from and written to a fixed registry key. The default
				// value applies when the value or the key is missing (a missing key gives null). If
				// a stored value is of the wrong type, the cast throws.
				return ((String)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.COMMUNITY,Resources.PUBLIC) ?? Resources.PUBLIC));
			}
			set
			{
				Registry.SetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.COMMUNITY,value);
			}
		}
		public Int32 DiscoveryTimeout
		{
			get
			{
				return ((Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.TIMEOUT,3000) ?? 3000));
			}
			set
			{
				Registry.SetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.TIMEOUT,value);
			}
		}
		public Boolean UseSNMP
		{
			get
			{
				Int32 val = (Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,(Int32)DiscoveryProtocols.All) ?? (Int32)DiscoveryProtocols.All);
				// Example: a stored 5 (LDAP plus SNMP) gives true, and a stored 3 gives false.
				return ((val & (Int32)DiscoveryProtocols.SNMP) > 0);
			}
			set
			{
				Int32 val = (Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,(Int32)DiscoveryProtocols.All) ?? (Int32)DiscoveryProtocols.All);
				// Only the SNMP bit changes. With the default 7, setting false writes 7 & ~4 = 3,
				// and the other protocols keep their bits.
				if(value)
					val = val | (Int32)DiscoveryProtocols.SNMP;
				else
					val = val & ~((Int32)DiscoveryProtocols.SNMP);
				// The whole mask is written, so a value that was missing is created from the
				// default 7 with only this bit changed.
				Registry.SetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,val);
			}
		}
		/// <summary>
		/// Same read-modify-write as UseSNMP, applied to the LDAP bit (1).
		/// </summary>
		public Boolean UseLDAP
		{
			get
			{
				Int32 val = (Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,(Int32)DiscoveryProtocols.All) ?? (Int32)DiscoveryProtocols.All);
				return ((val & (Int32)DiscoveryProtocols.LDAP) > 0);
			}
			set
			{
				Int32 val = (Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,(Int32)DiscoveryProtocols.All) ?? (Int32)DiscoveryProtocols.All);
				if(value)
					val = val | (Int32)DiscoveryProtocols.LDAP;
				else
					val = val & ~((Int32)DiscoveryProtocols.LDAP);
				Registry.SetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,val);
			}
		}
		/// <summary>
		/// Same read-modify-write as UseSNMP, applied to the MSRPRN bit (2).
		/// </summary>
		public Boolean UseMSRPRN
		{
			get
			{
				Int32 val = (Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,(Int32)DiscoveryProtocols.All) ?? (Int32)DiscoveryProtocols.All);
				return ((val & (Int32)DiscoveryProtocols.MSRPRN) > 0);
			}
			set
			{
				Int32 val = (Int32)(Registry.GetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,(Int32)DiscoveryProtocols.All) ?? (Int32)DiscoveryProtocols.All);
				if(value)
					val = val | (Int32)DiscoveryProtocols.MSRPRN;
				else
					val = val & ~((Int32)DiscoveryProtocols.MSRPRN);
				Registry.SetValue(Resources.OPD_REGKEY_DISCOVERY,Resources.PROTOCOLS,val);
			}
		}
		#endregion Properties

		//methods
		public bool BeginPrinterDiscovery(String searchpattern, IntPtr hSearchWnd)
		{
			// Returns false without starting anything when no matching driver is found. True only
			// means the thread started, because a discovery already in progress makes the new one
			// return at once without events.
			if(OPDPath() != string.Empty)
			{
				Thread track_thread;
				DiscoveryInfo info = new DiscoveryInfo();
				info.opd = this;
				info.searchpattern = searchpattern;
				info.hWnd = hSearchWnd;
				track_thread = new Thread(new ParameterizedThreadStart(DoDiscovery));
				track_thread.Start(info);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Unlike the instance methods, this passes server to GetPrinterDrivers unchanged. It
		/// returns null rather than an empty array when no driver name contains Resources.OPD.
		/// </summary>
		public static Win32.DRIVER_INFO_3[] GetInstalledOPDs(string server)
		{
			Win32.DRIVER_INFO_3[] _drv = Win32.GetPrinterDrivers(server);
			ArrayList drv = new ArrayList();
			foreach(Win32.DRIVER_INFO_3 e in _drv)
				if(e.pName.Contains(Resources.OPD))
					drv.Add(e);
			if(drv.Count>0)
			{
				return (Win32.DRIVER_INFO_3[])drv.ToArray(typeof(Win32.DRIVER_INFO_3));
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Returns the path of the first driver whose name contains Resources.OPD and whose
		/// environment fits the server. It must contain Resources.BIT_64 on a 64-bit server and
		/// must not contain it otherwise. Returns empty when the driver list is null or nothing
		/// matches.
		/// </summary>
		private string OPDPath()
		{
			// is the OPD driver installed?
			// and installed for the local architecture?
			Boolean is64bit = Win32.Is64Bit(Server_For_API);
			Win32.DRIVER_INFO_3[] _drv = Win32.GetPrinterDrivers(Server_For_API);
			if(_drv != null)
			{
				foreach(Win32.DRIVER_INFO_3 driver in _drv)
				{
					if(driver.pName.Contains(Resources.OPD))
					{
						if (driver.pEnvironment.Contains(Resources.BIT_64) &&
							is64bit)
						{
							return driver.pDriverPath;
						}
						if (!driver.pEnvironment.Contains(Resources.BIT_64) &&
							!is64bit)
						{
							return driver.pDriverPath;
						}
					}
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Runs the driver manager with the G1 parameters and waits for it to exit. Exit code 0
		/// counts as success.
		/// </summary>
		public bool CreateNewQueue(string printername, string drivername, string portname)
		{
			string parameters = string.Format(Resources.OPD_G1_MODE_PARAM, printername, drivername, portname);
			Process queue = Process.Start(DriverManagerPath,parameters);
			queue.WaitForExit();
			return queue.ExitCode == 0;
		}
		public string DriverManagerPath
		{
			get
			{
				string path = OPDPath();
				if(path != string.Empty)
				{
					// Keeps everything before the last backslash, so a\b\c.dll becomes a\b, and
					// then appends the manager file name.
					path = path.Remove(path.LastIndexOf('\\'));
					path = path + '\\' + Resources.OPD_DRV_MGR_FILENAME;
				}
				return path;
			}
		}
		/// <summary>
		/// The resource id puts model in the high byte and index in the low byte, e.g. model 3 and
		/// index 65 give 3*256+65 = 833. The ushort cast wraps ids above 65535.
		/// </summary>
		private string GetDataString(int model, int index)
		{
			string uidata_path = OPDPath();
			if(uidata_path != string.Empty)
			{
				uidata_path = uidata_path.Remove(uidata_path.LastIndexOf('\\'));
				uidata_path = uidata_path + '\\' + Resources.UIDATA_DLL_NAME;
				return Win32.LoadString(uidata_path,(ushort)(model * 256 + index));
			}
			return string.Empty;
		}
		public int GetSupportedPDLs(int model)
		{
			int val = 0;
			string sPDLs = GetDataString(model, 65);
			if(sPDLs != string.Empty)
			{
				string[] bytes = sPDLs.Split(',');
				if(bytes.Length == 2)
				{
					// The two comma-separated numbers are the high and low bytes, e.g. "1,6" gives
					// 1*256+6 = 262. Any other number of parts leaves 0.
					val = Convert.ToInt16(bytes[0])*256 + Convert.ToInt16(bytes[1]);
				}
			}
			return val;
		}

		/// <summary>
		/// Any value other than the three named members returns an empty string.
		/// </summary>
		public string GetPDLString(OPD.PDLs pdl)
		{
			string val = string.Empty;
			switch(pdl)
			{
				case OPD.PDLs.PCL5:
					val = Resources.PCL5;
					break;
				case OPD.PDLs.PCLXL:
					val = Resources.PCLXL;
					break;
				case OPD.PDLs.PS3:
					val = Resources.PS;
					break;
			}
			return val;
		}
		/// <summary>
		/// Runs the driver manager with the G2 parameters and waits. Exit code 0 means success.
		/// </summary>
		public bool RefreshOPDQueue(string queuename)
		{
			string parameters = string.Format(Resources.OPD_G2_MODE_PARAM, queuename);
			Process refresh = Process.Start(DriverManagerPath,parameters);
			refresh.WaitForExit();
			return refresh.ExitCode == 0;
		}

		/// <summary>
		/// Replaces the queue called printername with one that uses drivername under the same name.
		/// Sharing and publishing are reapplied when the old queue had them.
		/// </summary>
		public bool ConvertQueue(string printername, string drivername, string portname, bool keep_old_queue, string old_printername)
		{
			Win32.PRINTER_INFO_2 old_queue = new Win32.PRINTER_INFO_2();
			Win32.PRINTER_INFO_2 new_queue = new Win32.PRINTER_INFO_2();
			// get old queue settings
			old_queue = Win32.GetPrinterInfo2(printername);
			Boolean is_shared = false;
			Boolean is_published = false;
			// Shared and published state are read first, because the old queue is renamed or
			// deleted before the new one exists.
			if((old_queue.Attributes & (UInt32)Win32.PRINTER_ATTRIBUTES.PRINTER_ATTRIBUTE_SHARED) > 0)
				is_shared = true;
			if((old_queue.Attributes & (UInt32)Win32.PRINTER_ATTRIBUTES.PRINTER_ATTRIBUTE_PUBLISHED) > 0)
				is_published = true;
			// rename or remove old queue
			if(keep_old_queue)
			{
				// The old queue is renamed to old_printername, which also becomes its share name,
				// so that printername is free for the new queue.
				new_queue = old_queue;
				new_queue.pPrinterName = old_printername;
				new_queue.pShareName = old_printername;
				Win32.SetPrinterInfo2 (printername,new_queue);
			}
			else
			{
				// The old queue is deleted before creation and is not restored if creating the new
				// one fails.
				Win32.DeletePrinter(printername);
			}
			// create new queue(share it if was shared and publish if was published
			bool created = CreateNewQueue (printername,drivername,Win32.GetTcpIpPortAddress(portname));
			if(created == true)
			{
				// Sharing and publishing are reapplied only after a successful creation, and their
				// results do not change the return value.
				if(is_shared == true)
					Win32.ShareQueue (printername, old_queue.pShareName);
				if(is_published == true)
					Win32.PublishQueue (printername);
			}
			return created;
		}
	}
}
