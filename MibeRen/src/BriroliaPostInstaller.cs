using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MibeRen
{
	[RunInstaller(true)]
	public class BriroliaPostInstaller : Installer
	{
		public BriroliaPostInstaller()
		{
		}

		public override void Install(System.Collections.IDictionary stateSaver)
		{
			base.Install(stateSaver); ;
		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			base.Uninstall(savedState);
		}

		/// <summary>
		/// after Installer has finished copying files and created shortcuts and such, 
		/// we have a post-Install Task that will modify the directory in common app data
		/// because the task is running under Administrator account, we need to set security for 
		/// EVERYONE account on this newly created directory.
		/// </summary>
		public override void Commit(System.Collections.IDictionary savedState)
		{
			String[] folders = new string[] {
				Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
																				, "SELLARIO Software", "DaylightForAutocad")
				, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
																				, "Autodesk", "ApplicationPlugins", "Brirolia.bundle") };

			if (Environment.Is64BitOperatingSystem)
			{
				// the folder on 64 bit OS is in x64 in stead of x86
				folders[1] = folders[1].Replace(" (x86)", String.Empty);
			}

			using (StreamWriter logger = File.CreateText(Path.Combine(folders[0], "install.log")))
			{
				try
				{
					logger.WriteLine(DateTime.Now.ToString() + ": about to commit.." );

					base.Commit(savedState);

					logger.WriteLine("commited..");

					foreach(string folder in folders)
					{
						// the plugin folder under Program Files keeps its default permissions
						if (folder == folders[1])
							continue;
            // chaning permission for Everyone:
						ChangePermissionRecursive(folder, new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)).Value, logger);
					}

					logger.WriteLine(DateTime.Now.ToString() + ": commit has finished..");
				}
				catch (Exception e)
				{
					logger.WriteLine(e.Message);
					logger.WriteLine(e.StackTrace);
				}
			}

		}

		public void ChangePermissionRecursive(String folder, String account, System.IO.StreamWriter logger)
		{
			try
			{
				logger.WriteLine("changing permission for: " + folder);
				AddFolderSecurity(folder, account, FileSystemRights.FullControl, AccessControlType.Allow);
				foreach (String file in Directory.GetFiles(folder))
				{
					logger.WriteLine("changing permission for: " + file);
					AddFileSecurity(file, account, FileSystemRights.FullControl, AccessControlType.Allow);
				}
				foreach (String subDir in Directory.GetDirectories(folder))
				{
					ChangePermissionRecursive(subDir, account, logger);
				}
			}
			catch (Exception e)
			{
				logger.WriteLine(e.Message);
				logger.WriteLine(e.StackTrace);
			}
		}

		// Adds an ACL entry on the specified folder for the specified account.
		public void AddFolderSecurity(string folderName, string account
																	, FileSystemRights rights, AccessControlType controlType)
		{
			// file system access rune for the folder
			FileSystemAccessRule fileSystemAccessRule = new FileSystemAccessRule(
																																						account
																																						, rights
																																						, InheritanceFlags.None
																																						, PropagationFlags.None
																																						, AccessControlType.Allow);

			// Get current directory infomation
			DirectoryInfo dInfo = new DirectoryInfo(folderName);

			// Load directory security descriptor information.
			DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.Access);
			bool isModifyAccessRuleSucceed = false;
			dSecurity.ModifyAccessRule(AccessControlModification.Set, fileSystemAccessRule, out isModifyAccessRuleSucceed);

			InheritanceFlags iFlags = System.Security.AccessControl.InheritanceFlags.ObjectInherit;
			iFlags = System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit;

			// this time with inhertance flags for any sub folder or file
			fileSystemAccessRule = new FileSystemAccessRule(
																			account
																			, rights
																			, iFlags
																			, PropagationFlags.InheritOnly
																			, AccessControlType.Allow);

			isModifyAccessRuleSucceed = false;
			dSecurity.ModifyAccessRule(AccessControlModification.Add, fileSystemAccessRule, out isModifyAccessRuleSucceed);

			dInfo.SetAccessControl(dSecurity);

		}
		// Adds an ACL entry on the specified file for the specified account.
		public void AddFileSecurity(string fileName, string account
																	, FileSystemRights rights, AccessControlType controlType)
		{
			FileSecurity fSecurity = File.GetAccessControl(fileName);
			fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
			File.SetAccessControl(fileName, fSecurity);
		}
	}
}
