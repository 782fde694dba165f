/*
 * Detects a hardware dongle by trying each entry of DongleKeys as an ID, through the native class
 * that matches the process bitness. It can also read the dongle's DUSN as a hyphenated hex string.
 * GetDongleID moves whichever key succeeded to the front of the array, and GetDongleDUSN then
 * reads with DongleKeys[0], so that read relies on the reordering just done. DongleInfo carries
 * licence details and round-trips them through SerializationHelper.BinaryFormatterHelper and
 * Base64 to a file under the global config folder, returning an empty string or null on any
 * failure.
 */
using System;
using System.Text;
using System.IO;
using BridaNex;

namespace DrasaVan.BusinessLayer.SELLARIOLock
{
    public class SELLARIOSlockBll
    {
        #region 常量及变量
        /// <summary>
        /// ASCII gives one byte per character; characters outside ASCII become '?'.
        /// </summary>
        static System.Text.Encoding encoding = System.Text.Encoding.ASCII;
		/// <summary>
		/// Mutable on purpose: entry 0 is tried first and is the ID GetDongleDUSN reads with.
		/// </summary>
		public static string[] DongleKeys = new string[] { "v!", "p@" };
        #endregion

        #region public方法

        /// <summary>
        /// 检查加密狗是否存在
        /// </summary>
        /// <returns></returns>
        public static bool CheckLock(string msg = "No DESKey lock found.")
        {
			// A port number of 0 means no key located a dongle.
			if (GetDongleID() != 0)
            {
                return true;
            }
            Console.WriteLine(msg);
            return false;
        }

        /// <summary>
        /// 读取加密狗DUSN
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string GetDongleDUSN(string password)
        {
			var wPortNumber = GetDongleID();
			if (wPortNumber == 0)
			{
				return string.Empty;
			}


			// DongleKeys[0] is the key GetDongleID matched, because a match on any later key has
			// just been swapped to the front.
			byte[] DK2Id = encoding.GetBytes(DongleKeys[0]);
            // BitConverter.ToString turns these 3 bytes into "XX-XX-XX"; e.g. 0x1A, 0x2B, 0x3C
            // becomes "1A-2B-3C".
            byte[] DUSN = new byte[3];
            byte[] ROC = new byte[2];
            byte[] DK2Password = encoding.GetBytes(password);

            // IntPtr.Size is 8 only in a 64-bit process, which must load the 64-bit library.
            if (IntPtr.Size == 8)//64位
            {
                DK264.ReadDUSN(wPortNumber, DK2Id, DK2Password, ROC, DUSN);

                if (DK264.Success())
                {
                    return BitConverter.ToString(DUSN);
                }
            }
            else //32位
            {
                DK232.ReadDUSN(wPortNumber, DK2Id, DK2Password, ROC, DUSN);

                if (DK232.Success())
                {
                    return BitConverter.ToString(DUSN);
                }
            }

            // Reached when the native call reports failure through Success.
            return string.Empty;
        }
        #endregion

        #region private
        private static ushort GetDongleID()
        {
			for (int i = 0; i < DongleKeys.Length; i++)
			{
				var key = DongleKeys[i];

				var portNumber = FindDongle(key);
				if (portNumber != 0)
				{
					// Swaps the matching key to the front; e.g. [A, B] with B found becomes [B,
					// A], so B is tried first next time.
					if (i != 0)//Second key found
					{
						//Switch keys order
						DongleKeys[i] = DongleKeys[0];
						DongleKeys[0] = key;
					}
					return portNumber;
				}
			}
			// No key found a dongle.
			return 0;
        }

		private static ushort FindDongle(string id)
		{
            byte[] DK2Id = encoding.GetBytes(id);
			var is64Bit = IntPtr.Size == 8;

			ushort wPortNumber = 0;

			if (is64Bit)//64位
			{
                // null is passed for the public-key buffer; only the ID is supplied.
                wPortNumber = DK264.Find(DK2Id, null);
			}
			else //32
			{
                wPortNumber = DK232.Find(DK2Id, null);
			}
			return wPortNumber;
		}
		#endregion
	}


    [Serializable]
    public class DongleInfo
    {
        public string InternalID { get; set; }
        public string Password { get; set; }
        public DateTime ExpiryDate { get; set; }
        public string LicenseType { get; set; }

		/// <summary>
		/// Excluded from serialization, so after ParseBase64String or Load this field is always
		/// null.
		/// </summary>
		[NonSerialized]
		public string Notes;

        #region 序列化方法

        public string GetBase64String()
        {
            try
            {
                //序列化
                var dataBytes = SerializationHelper.BinaryFormatterHelper.Serialize(this);
                // A null result falls through and returns an empty string.
                if (dataBytes != null)
                {
                    return Convert.ToBase64String(dataBytes);
                }
            }
            catch (Exception)
            {
            }

            // Any serialization exception is swallowed and ends here as an empty string.
            return string.Empty;
        }

        public void Save(string offlineLicensePath = "")
        {
            try
            {
                // A blank path falls back to the fixed file that Load reads.
                if (string.IsNullOrWhiteSpace(offlineLicensePath))
                {
                    offlineLicensePath = Path.Combine(Helper.GetConfigGlobalFolder(), "Temp Files", "SELLARIODongleLicense.lse");
                }

                var str = GetBase64String();

                // If serialization failed, nothing is written and no error is logged.
                if (!string.IsNullOrWhiteSpace(str))
                {
                    File.WriteAllText(offlineLicensePath, str);
                }
            }
            catch (Exception)
            {
                Helper.Logger.Log("Failed to save offline dongle license");
            }
        }

        public static DongleInfo ParseBase64String(string base64String)
        {
            try
            {
                //反序列化
                return SerializationHelper.BinaryFormatterHelper.DeSerialize(Convert.FromBase64String(base64String)) as DongleInfo;
            }
            catch (Exception)
            {
            }

            return null;
        }
        public static DongleInfo Load()
        {
            try
            {
                // Always this fixed path, so a licence that Save wrote to a custom path is not
                // read back here.
                var offlineLicensePath = Path.Combine(Helper.GetConfigGlobalFolder(), "Temp Files", "SELLARIODongleLicense.lse");
                var str = File.ReadAllText(offlineLicensePath);

                return ParseBase64String(str);
            }
            catch (Exception)
            {
                // A missing or unreadable file also lands here and returns null.
                Helper.Logger.Log("Failed to parse offline dongle license");
            }
            return null;
        }
        #endregion
    }
}
