using System;

namespace LanraNo
{
    // Licenes Code, matching MODO Helper's donation code
    public enum LicenseCode
    {
        Valid = 0, //Full license never expires

        ValidDue = 1,//Due for online validation

        ValidOverDue = 2, //Over due subscription for online validation if connected to internet. If failed to connect the internet when validating online, the license is still working and ignore this overdue validation.

        NoLicenseFile = -1,//Official license file was not found.

        NoPublicKey = -2, //Public key file was not found

        CorruptedLicenseFile = -3,//License file is corrupted

        FileInvalidForComputer = -4,//Official license file is not matching to the hardware id

        KeyNotMatchingToFile = -5,//License key mismatches to the official license file

        Deactivated = -6, //License has been deactivated

        Expired = -7, //License or subscription is expired

        ExpiredTrial = -8, //Trial is expired.

        InvalidHardwareId = -9, //Hardware ID is invalid

        Invalid = -10, //License is not validated, because of unknown error.

        FailedToConnect = -11, //Can't connect to the server to validate a subscribtion plan license

    }

    // Licenes Type, matching MODO Helper's donation code
    public enum LicenseType
    {
        Trial = 0, //Expires,

        Full = 1, //no expiry for version 8 and nonsub

        Expired = 2, //Subscription is expired - can not validate the subscription status without internet access

        Deactivated = 3, //License has been deactivated

        Subscription = 4, //Subscription has no expiry now but must validate online every 30 days

        DeactivatedSub = 5, //Subscription has been deactivated

        Invalid = 6, //License is not validated, because of unknown error.

        AlreadyInUse = 7, //The license key has been used on the other computer
    }

    public enum RequestType
    {
        /// <summary>
        /// Check if the license is trial - valid or invalid
        /// </summary>
        CheckTrial,

        /// <summary>
        /// Create a license file and return licenseBinary in the reply
        /// </summary>
        ActivateLicense,

        /// <summary>
        /// Removes all equipment IDs and deactivate license
        /// </summary>
        DeactivateLicense
    }
}
