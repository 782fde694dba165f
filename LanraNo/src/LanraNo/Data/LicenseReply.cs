using System.Runtime.Serialization;

namespace LanraNo.Data
{
    //
    // Summary:
    //     This can be returned from checking the license
    [DataContract]
    public class LicenseReply
    {
        [DataMember(Order = 1)]
        public bool IsLicenseValid { get; set; }

        [DataMember(Order = 2)]
        public string LicenseBinary { get; set; } //Require this item for a second layer validation check on client side

        [DataMember(Order = 3)]
        public string ErrorMessage { get; set; }

    }
}
