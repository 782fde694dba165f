/*
 * Sets the Windows graphics driver timeout value TdrDelay from the command line. The first
 * argument picks the script, and only "-tdr" is recognised. An optional second argument gives the
 * delay in seconds. TdrDelay.Set writes that value as an integer under the GraphicsDrivers key of
 * the 64-bit HKLM registry view. Main prints "succeed" only when Set returns 1, then waits for a
 * key press.
 */
using System;

namespace ElteDor
{
	class Program
	{
		static void Main(string[] args)
		{
			if (args == null || args.Length == 0)
			{
				Console.WriteLine("No script name is provided.");
				return;
			}

			string name = args[0];
			int result = -1;
			// Only the argument is lowercased, so "-TDR" also matches. An unknown name leaves
			// result at -1, which prints "failed".
			if (name.ToLower() == "-" + TdrDelay.Name)
			{
				TdrDelay script = new TdrDelay();
				script.ParseArgs(args);
				result = script.Set();

			}
			else
			{
				Console.WriteLine(name + " is not a valid script name.");
			}
			
			Console.WriteLine(result == 1 ? "succeed" : "failed");
			Console.WriteLine("\nPress any key to exit.");
			Console.ReadKey();
		}
	}
	public class TdrDelay
	{
		
		public static readonly string Name = "tdr";

		/// <summary>
		/// A non-numeric or overflowing second argument prints the exception and keeps the default
		/// of 20 seconds. Arguments after the second are ignored.
		/// </summary>
		public void ParseArgs(string[] args)
		{
			try
			{
				if(args.Length > 1)
				{
					tdrDelaySecs = int.Parse(args[1]);
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
			}
		}
		// Registry Key
		static readonly string regKeyname = "TdrDelay";
		static readonly string key = @"SYSTEM\CurrentControlSet\Control\GraphicsDrivers";

		/// <summary>
		/// Returns -1 when the key or value is absent, or when the value is not an int and the cast
		/// throws.
		/// </summary>
		public static int Get()
		{
			try
			{
				using (Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
				using (Microsoft.Win32.RegistryKey subkey = hklm.OpenSubKey(key, false))
				{
					if (subkey == null) return -1;
					object val = subkey.GetValue(regKeyname);
					if (val == null) return -1;
					return (int)val;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
			return -1;
		}

		int tdrDelaySecs = 20;
		public int Set()
		{
			return Set(tdrDelaySecs);
		}

		public static int Set(int sec)
		{
			int result = -1;
			Microsoft.Win32.RegistryKey hklm = null, subkey = null;
			try
			{
				// Delays below 2 are raised to 2, so 0 or -5 become 2. There is no upper limit.
				if (sec < 2)
				{
					Console.WriteLine("The delay value less than 2 seconds is not valid. Fallback to 2 seconds.");
					sec = 2;
				}
				
				hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);

				// The key is opened read-only first, so an unchanged value needs no write access.
				// It is reopened writable only before each SetValue.
				subkey = hklm.OpenSubKey(key, false);

				if (subkey == null)
				{

					Console.WriteLine(key + " does not exists.");
					Console.WriteLine("Trying to write the key for the first time. Admin permission is required.");

					subkey = hklm.OpenSubKey(key, true);
					if (subkey != null) subkey.Dispose();
					subkey = hklm.CreateSubKey(key);

					Console.WriteLine(key + " is created");
				}
				object val = subkey.GetValue(regKeyname);
				bool needRestart = true;
				if (val == null)
				{
					Console.WriteLine(regKeyname + " doesn't exists");
					Console.WriteLine("Trying to write the key for the first time. Admin permission is required.");

					subkey.Dispose();
					subkey = hklm.OpenSubKey(key, true);
					subkey.SetValue(regKeyname, sec);
				}
				else
				{
					Console.WriteLine(regKeyname + " key already exists");
					// A stored value that is not an int makes this cast throw, and Set returns -1.
					if ((int)val != sec)
					{
						subkey.Dispose();
						subkey = hklm.OpenSubKey(key, true);
						subkey.SetValue(regKeyname, sec);
						Console.WriteLine(regKeyname + " = " + sec.ToString());
					}
					else
					{

						needRestart = false;
						Console.WriteLine(regKeyname + " value is already set to " + sec.ToString());
					}
				}
				if(needRestart)
				{
					Console.WriteLine("***");
					Console.WriteLine("\nThe TdrDelay value has been updated in Windows Registery.");
					Console.WriteLine("\nPlease restart the PC.");
				}
				// Set also reports 1 when the stored value already matched and nothing was
				// written.
				result = 1;
			}
			catch (Exception ex)
			{
				result = -1;
				Console.WriteLine(ex.Message);
				Console.WriteLine("Failed to set TdrDelay. Please make sure to run the process as administrator.");
			}
			finally
			{
				// Handles replaced earlier were disposed before reassignment, so only the last
				// subkey remains to release here.
				if (subkey != null) subkey.Dispose();
				if (hklm != null) hklm.Dispose();
			}

			return result;
		}

	}
}
