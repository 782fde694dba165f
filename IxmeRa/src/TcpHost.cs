/*
 * Hosts one service instance over WCF net.tcp, with protobuf-net serialization on the service
 * endpoint and a metadata exchange endpoint beside it. HostTcpService builds the address, gets a
 * binding from GetServiceBinding, adds both endpoints and opens the host, storing it in srvcHost
 * for the state properties and Close to use. GetServiceBinding raises sizes and timeouts on a
 * NetTcpBinding and, when reliable sessions are on, hands it to
 * CreateBindingWith_MaxPendingChannels_Set, which rewraps it as a CustomBinding with tuned
 * reliable-session limits.
 */
using ProtoBuf.ServiceModel;
using System;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;

namespace IxmeRa
{
    public class TcpHost
    {
        /// <summary>
        /// Holds the host built by the last HostTcpService call; it stays null until that call, and
        /// the state properties read it directly.
        /// </summary>
        public ServiceHost srvcHost = null;

        public TcpHost()
        {
        }

        /// <summary>
        /// Returns true only when the host opened; any exception is written to the console and
        /// gives false, with srvcHost possibly left assigned but not opened.
        /// </summary>
        public bool HostTcpService(Type serviceInterface, object serviceInstance, string hostIP, string port, string servicename, bool useReliableSession = true)
        {
            // ex: "net.tcp://localhost:8080/MyService",
            string strBaseUrl = string.Format("net.tcp://{0}:{1}/{2}", hostIP, port, servicename);
            Uri baseUrl = new Uri(strBaseUrl);
            bool ret = false;

            try
            {
                // With this constructor the single object passed in handles every call rather than
                // WCF creating one per session or call.
                srvcHost = new ServiceHost(serviceInstance, baseUrl);
                Binding svcBinding = GetServiceBinding(false, 0, useReliableSession);
                // Overrides the unlimited send timeout GetServiceBinding sets when given 0,
                // capping sends at 60 seconds.
                svcBinding.SendTimeout = new TimeSpan(0, 0, 0, 60);

                CustomBinding tcpForMexBinding = new CustomBinding(new TcpTransportBindingElement());

                // Add a MetadataBehavior to the service host (HTTP GET publishing disabled).
                ServiceMetadataBehavior metaDataBehavior = new ServiceMetadataBehavior();
                metaDataBehavior.HttpGetEnabled = false;
                srvcHost.Description.Behaviors.Add(metaDataBehavior);

                // Add an endpoint to the host for each service interface.
                ServiceEndpoint endpoint = srvcHost.AddServiceEndpoint(serviceInterface, svcBinding, baseUrl);
                // Makes this endpoint serialize operation messages with protobuf-net instead of
                // the default data contract serializer.
                endpoint.Behaviors.Add(new ProtoBuf.ServiceModel.ProtoEndpointBehavior());

                // Enable the mex endpoint for the host
                srvcHost.AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexTcpBinding(), "mex");

                // Open the Host
                srvcHost.Open();

                ret = true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                System.Console.WriteLine(ex.Source);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// These compare against one WCF state each, so a host that is opening or closing reports
        /// false for all three.
        /// </summary>
        public bool IsOpen { get { return srvcHost.State == CommunicationState.Opened; } }
        public bool IsClosed { get { return srvcHost.State == CommunicationState.Closed; } }
        public bool IsFaulted { get { return srvcHost.State == CommunicationState.Faulted; } }

        public void Close()
        {
            if (srvcHost != null)  // exception if host is not open (state: Created) : it must be opened before we can close it
            {
                if (IsOpen) // we must check that TcpHost is open
                { 
                    srvcHost.Close();
                }
            }
        }

        /// <summary>
        /// Returns a NetTcpBinding, or a CustomBinding wrapping it when reliable sessions are
        /// requested; errors are logged and yield null.
        /// </summary>
        private Binding GetServiceBinding(bool isClient, int testServiceTimeoutSeconds, bool useReliableSession = true)
        {
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                {
                    binding.MaxReceivedMessageSize = 2147483647;
                    binding.MaxBufferPoolSize = 2147483647;
                    binding.MaxBufferSize = Int32.MaxValue;
                    // A value of 0 means no limit: 0 gives TimeSpan.MaxValue, while 30 gives a
                    // 30-second send timeout.
                    binding.SendTimeout = ((testServiceTimeoutSeconds == 0) ? TimeSpan.MaxValue : new TimeSpan(0, 0, 0, testServiceTimeoutSeconds));
                    binding.ReceiveTimeout = TimeSpan.MaxValue;
                    binding.CloseTimeout = TimeSpan.MaxValue;
                    binding.OpenTimeout = TimeSpan.MaxValue;

                    // HostTcpService passes false here, so on the hosting path these client
                    // settings stay at their NetTcpBinding defaults.
                    if (isClient)
                    {
                        binding.ListenBacklog = Int32.MaxValue;
                        binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
                        binding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                        binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                        binding.PortSharingEnabled = false;
                        binding.TransactionFlow = false;
                    }

                    binding.Security.Mode = SecurityMode.Transport;
                    if (useReliableSession)
                        binding.ReliableSession.Enabled = true;
                }

                XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas()
                {
                    MaxDepth = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue
                };

                // Assigns the whole quota object through reflection on the binding's runtime type,
                // so every XML reader limit above applies at once.
                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

                if (useReliableSession)
                    return CreateBindingWith_MaxPendingChannels_Set(binding);
                else
                    return binding;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.Source + ex.InnerException);
                return null;
            }
        }

        // réglages possibles pour le mx pendind channels
        private Binding CreateBindingWith_MaxPendingChannels_Set(Binding baseBinding)
        {
            // CreateBindingElements builds a fresh element list, so this lookup only checks that
            // reliable sessions are enabled and changes nothing.
            ReliableSessionBindingElement reliableSessionBindingElement = baseBinding.CreateBindingElements().Find<ReliableSessionBindingElement>();
            if (reliableSessionBindingElement == null)
            {
                throw new Exception("the base binding does not have ReliableSessionBindingElement");
            }
            // The custom binding gets its own copies of the base binding's elements; the limits
            // below are set on those copies, which is why the new binding is returned.
            CustomBinding newBinding = new CustomBinding(baseBinding);
            var enu = newBinding.Elements.GetEnumerator();
            while (enu.MoveNext())
            {
                if (enu.Current is ReliableSessionBindingElement)
                {
                    reliableSessionBindingElement = enu.Current as ReliableSessionBindingElement;
                    {
                        reliableSessionBindingElement.MaxTransferWindowSize = 32;
                        reliableSessionBindingElement.MaxRetryCount = 8192;
                        reliableSessionBindingElement.MaxPendingChannels = 128;
                    }
                }
            }
            return newBinding;
        }
    }
}
