/*
 * Declares P/Invoke entry points into a native dongle library, once for a 32-bit process (DK232)
 * and once for a 64-bit process (DK264). A process can load only a DLL that matches its own
 * architecture, which is why callers choose the class by IntPtr.Size. Both classes declare the
 * same core entry points with identical signatures. DK232 also adds two ReadDUSN overloads bound
 * to a second 32-bit library. No DLL is loaded until a method is first called, so a missing
 * library surfaces as DllNotFoundException at that call, not when the class is constructed. Byte
 * arrays are passed as LPArray pointers, so the native side writes directly into buffers the
 * caller has sized.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DrasaVan.BusinessLayer.SELLARIOLock
{
	#region DK232
	/// <summary>
	/// Every member is static, so calls go through the class name; creating an instance is not
	/// needed to reach the native functions.
	/// </summary>
	internal class DK232 : BllBase
	{
		#region imports
		/// <summary>
		/// Backed by ushort, so a value can be cast straight to the ushort wPortType parameter of
		/// FindFirstDK2.
		/// </summary>
		private enum DK2PortTypes : ushort
		{
			PORTTYPE_LPT = 1,
			PORTTYPE_NETWORK = 2,
			PORTTYPE_SPECIAL = 3,
			PORTTYPE_USB = 4
		}


		/// <summary>
		/// The managed bool return uses default marshalling, which reads a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2DriverInstalled")] public static extern bool DriverInstalled();

		/// <summary>
		/// Returns a port number; SELLARIOSlockBll treats 0 as "no dongle" and passes null for
		/// DK2PKey.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "FindDK2")] public static extern ushort Find([MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)]byte[] DK2PKey);
		
		/// <summary>
		/// RandBuffer is passed by pointer and written in place, so its length must cover ByteCout
		/// bytes.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2ReadRandomNumbers")] public static extern void ReadRandomNumbers(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, [MarshalAs(UnmanagedType.LPArray)] byte[] RandBuffer, ushort ByteCout);

		[DllImport("dk2win32.dll", EntryPoint = "DK2ThroughEncryption")] public static extern void ThroughEncryption(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, [MarshalAs(UnmanagedType.LPArray)] byte[] EncBuffer, ushort ByteCout);

		[DllImport("dk2win32.dll", EntryPoint = "DK2ReadMemory")] public static extern void ReadMemory(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, ushort Address, [MarshalAs(UnmanagedType.LPArray)] byte[] ReadMemoryBuffer, ushort ByteCout);

		/// <summary>
		/// Unlike ReadMemory, the write also takes a password byte array.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2WriteMemory")] public static extern void WriteMemory(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, ushort Address, [MarshalAs(UnmanagedType.LPArray)]byte[] WriteMemoryBuffer, ushort ByteCout, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Password);

		[DllImport("dk2win32.dll", EntryPoint = "DK2ReadDownCounter")] public static extern void ReadDownCounter(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DownCounter);

		[DllImport("dk2win32.dll", EntryPoint = "DK2DecrementDownCounter")] public static extern void DecrementDownCounter(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id);

		/// <summary>
		/// The counter goes in as a 4-byte unsigned value, whereas ReadDownCounter returns it
		/// through a byte array.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2RestartDownCounter")] public static extern void RestartDownCounter(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.U4)] uint DownCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] Password);

		/// <summary>
		/// Results come back through the RollOverCounter and DUSN arrays; GetDongleDUSN sizes them
		/// at 2 and 3 bytes.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2ReadDUSN")] public static extern void ReadDUSN(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] Password, [MarshalAs(UnmanagedType.LPArray)] byte[] RollOverCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSN);

		[DllImport("dk2win32.dll", EntryPoint = "DK2GetFlags")] public static extern uint GetFlags(ushort thePortNumber, [MarshalAs(UnmanagedType.LPArray)] byte[] theID);

		/// <summary>
		/// Takes no arguments; GetDongleDUSN calls it immediately after ReadDUSN and treats true as
		/// meaning the DUSN buffer is valid.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2Success")] public static extern bool Success();

		[DllImport("dk2win32.dll", EntryPoint = "DK2Encode")] public static extern ushort Encode([MarshalAs(UnmanagedType.LPArray)] byte[] lpData, ushort wData, [MarshalAs(UnmanagedType.LPArray)] byte[] lpEncodedData, ushort wEncodedData);

		[DllImport("dk2win32.dll", EntryPoint = "DK2Decode")] public static extern ushort Decode([MarshalAs(UnmanagedType.LPArray)] byte[] lpData, [MarshalAs(UnmanagedType.LPArray)] byte[] lpDecode);

		[DllImport("dk2win32.dll", EntryPoint = "DK2GetLastError")] public static extern uint GetLastError();

		/// <summary>
		/// lpError is marshalled as an ANSI string buffer, so the StringBuilder needs capacity for
		/// at least usLength characters.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2FormatError")] public static extern uint FormatError(uint dwError, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpError, ushort usLength);

		/// <summary>
		/// Both StringBuilders are filled by the native side and need enough capacity before the
		/// call.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "DK2GetServerName")] public static extern ushort GetServerName(ushort DataReg, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpServerName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpMachineName);

		/// <summary>
		/// DK2Id, DK2PKey and DK2Memory are passed as raw pointers, so each buffer must be large
		/// enough for whatever the native side writes into it.
		/// </summary>
		[DllImport("dk2win32.dll", EntryPoint = "FindFirstDK2")] public static extern ushort FindFirstDK2([MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Memory, ushort wPortType, bool fNetworkLogout);

		[DllImport("dk2win32.dll", EntryPoint = "FindNextDK2")] public static extern ushort FindNextDK2();

		/// <summary>
		/// Overloads are picked by argument count: this one takes three arrays, the next takes six,
		/// and the void ReadDUSN above takes four, which is the overload GetDongleDUSN's call binds
		/// to.
		/// </summary>
		[DllImport("rdusn32.dll", EntryPoint = "DK2Sub_ReadDUSN_Wrapper")] public static extern uint ReadDUSN(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSNBuffer);

		/// <summary>
		/// Six-array variant from the same secondary library, returning a uint rather than void.
		/// </summary>
		[DllImport("rdusn32.dll", EntryPoint = "DK2Sub_ExtractDUSN_Wrapper")] public static extern uint ReadDUSN(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)]byte[] DK2Password, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSNBuffer, [MarshalAs(UnmanagedType.LPArray)] byte[] RollOverCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSN);
		#endregion


		public DK232()
		{

		}
	}
	#endregion

	#region DK264
	/// <summary>
	/// Mirrors DK232 for 64-bit processes, but has neither the secondary-library ReadDUSN overloads
	/// nor a base class.
	/// </summary>
	internal class DK264
	{
		#region imports
		/// <summary>
		/// Same codes as the 32-bit enum, kept separately because each enum is private to its
		/// class.
		/// </summary>
		private enum DK2PortTypes : ushort
		{
			PORTTYPE_LPT = 1,
			PORTTYPE_NETWORK = 2,
			PORTTYPE_SPECIAL = 3,
			PORTTYPE_USB = 4
		}


		/// <summary>
		/// Each declaration below matches its DK232 counterpart, so SELLARIOSlockBll can call
		/// either class with the same arguments.
		/// </summary>
		[DllImport("dk2win64.dll", EntryPoint = "DK2DriverInstalled")] public static extern bool DriverInstalled();

		[DllImport("dk2win64.dll", EntryPoint = "FindDK2")] public static extern ushort Find([MarshalAs(UnmanagedType.LPArray)]byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)]byte[] DK2PKey);

		[DllImport("dk2win64.dll", EntryPoint = "DK2ReadRandomNumbers")] public static extern void ReadRandomNumbers(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, [MarshalAs(UnmanagedType.LPArray)] byte[] RandBuffer, ushort ByteCout);

		[DllImport("dk2win64.dll", EntryPoint = "DK2ThroughEncryption")] public static extern void ThroughEncryption(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, [MarshalAs(UnmanagedType.LPArray)] byte[] EncBuffer, ushort ByteCout);

		[DllImport("dk2win64.dll", EntryPoint = "DK2ReadMemory")] public static extern void ReadMemory(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, ushort Address, [MarshalAs(UnmanagedType.LPArray)] byte[] ReadMemoryBuffer, ushort ByteCout);

		[DllImport("dk2win64.dll", EntryPoint = "DK2WriteMemory")] public static extern void WriteMemory(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, ushort Seed, ushort Address, [MarshalAs(UnmanagedType.LPArray)] byte[] WriteMemoryBuffer, ushort ByteCout, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Password);

		[DllImport("dk2win64.dll", EntryPoint = "DK2ReadDownCounter")] public static extern void ReadDownCounter(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DownCounter);

		[DllImport("dk2win64.dll", EntryPoint = "DK2DecrementDownCounter")] public static extern void DecrementDownCounter(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id);

		[DllImport("dk2win64.dll", EntryPoint = "DK2RestartDownCounter")] public static extern void RestartDownCounter(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.U4)] uint DownCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] Password);

		/// <summary>
		/// The only ReadDUSN in this class, so the five-argument call in GetDongleDUSN always binds
		/// here on 64-bit.
		/// </summary>
		[DllImport("dk2win64.dll", EntryPoint = "DK2ReadDUSN")] public static extern void ReadDUSN(ushort DataReg, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] Password, [MarshalAs(UnmanagedType.LPArray)] byte[] RollOverCounter, [MarshalAs(UnmanagedType.LPArray)] byte[] DUSN);

		[DllImport("dk2win64.dll", EntryPoint = "DK2GetFlags")] public static extern uint GetFlags(ushort thePortNumber, [MarshalAs(UnmanagedType.LPArray)] byte[] theID);

		[DllImport("dk2win64.dll", EntryPoint = "DK2Success")] public static extern bool Success();

		[DllImport("dk2win64.dll", EntryPoint = "DK2Encode")] public static extern ushort Encode([MarshalAs(UnmanagedType.LPArray)] byte[] lpData, ushort wData, [MarshalAs(UnmanagedType.LPArray)] byte[] lpEncodedData, ushort wEncodedData);

		[DllImport("dk2win64.dll", EntryPoint = "DK2Decode")] public static extern ushort Decode([MarshalAs(UnmanagedType.LPArray)] byte[] lpData, [MarshalAs(UnmanagedType.LPArray)] byte[] lpDecode);

		[DllImport("dk2win64.dll", EntryPoint = "DK2GetLastError")] public static extern uint GetLastError();

		[DllImport("dk2win64.dll", EntryPoint = "DK2FormatError")] public static extern uint FormatError(uint dwError, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpError, ushort usLength);

		[DllImport("dk2win64.dll", EntryPoint = "DK2GetServerName")] public static extern ushort GetServerName(ushort DataReg, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpServerName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder lpMachineName);

		/// <summary>
		/// Same buffer-sizing rule as the 32-bit FindFirstDK2: all three arrays are written through
		/// raw pointers.
		/// </summary>
		[DllImport("dk2win64.dll", EntryPoint = "FindFirstDK2")] public static extern ushort FindFirstDK2([MarshalAs(UnmanagedType.LPArray)] byte[] DK2Id, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2PKey, [MarshalAs(UnmanagedType.LPArray)] byte[] DK2Memory, ushort wPortType, bool fNetworkLogout);

		[DllImport("dk2win64.dll", EntryPoint = "FindNextDK2")] public static extern ushort FindNextDK2();
		#endregion


		public DK264()
		{
		}
	}
	#endregion
}
