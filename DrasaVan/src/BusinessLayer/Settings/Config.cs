/*
 * Defines the configuration tree that CloudSettings serializes: a Config holding broker, cloud and
 * network sections. Each section is a set of public fields with defaults. The sections have
 * internal constructors, and a new Config starts with all three present.
 */
using System.Xml.Serialization;
using BridaNex;

namespace DrasaVan.BusinessLayer.Settings
{
    public sealed class Config
    {
        public BrokerSection Broker;
        public CloudSection Cloud;
        public NetworkSection Network;

        internal Config()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (Broker == null) Broker = new BrokerSection();
            if (Cloud == null) Cloud = new CloudSection();
            if (Network == null) Network = new NetworkSection();
        }
    }

    public sealed class BrokerSection
    {
        public string BrokerAddress = "";
        /// <summary>
        /// Ports are kept as strings here and in NetworkSection.
        /// </summary>
        public string BrokerPort = "4505";
        public string CertificateFilepath = "";
        public string CloudServiceName = "";
        public bool CreateBrirolia;
        public int SendJobTimeout = 5;

        internal BrokerSection() { }
    }

    public sealed class CloudSection
    {
        public bool AutoShutdownTaskCompletion;
        public string CloudAddress = "";
        public string CertificateFilepath = "";
        public string CloudServiceName = "";
        public bool CreateBrirolia;

        internal CloudSection() { }
    }

    public sealed class NetworkSection
    {
        public Helper.ServiceNode ServiceNode;
        public string ServicePath = string.Empty;
        public string ServiceIP = "localhost";
        /// <summary>
        /// CloudSettings.Load replaces ServicePortRast, ServicePortRay, LocalPortGPU and
        /// LocalPortRay for the SOLO product, so these four defaults apply only to other products.
        /// </summary>
        public string ServicePortRast = "4503";
        public string ServicePortRay = "4504";
        public string LocalPortGPU = "4500";
        public string LocalPortRay = "4501";
        public bool UseStackDistribution = true;

        internal NetworkSection() { }
    }
}
