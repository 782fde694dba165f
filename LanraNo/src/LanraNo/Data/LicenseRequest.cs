using System.Runtime.Serialization;

namespace LanraNo.Data
{
    //
    // Summary:
    //     This can be used to check License
    [DataContract]
    public class LicenseRequest
    {
        [DataMember(Order = 1)]
        public string LicenseKey { get; set; }

        [DataMember(Order = 2)]
        public string HardwareId { get; set; }

        [DataMember(Order = 3)]
        public string MachineName { get; set; }

        [DataMember(Order = 4)]
        public string ProductType { get; set; }

        [DataMember(Order = 5)]
        public RequestType RequestType { get; set; }

        [DataMember(Order = 6)]
        public string SoftwareVersion { get; set; }

        [DataMember(Order = 7)]
        public string Tag { get; set; } //Any useful information to be saved within the license data

    }
}
