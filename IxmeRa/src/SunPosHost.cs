/*
 * Creates and tracks a WCF ServiceHost, either over net.tcp with protobuf-net encoding plus a TCP
 * metadata exchange endpoint, or over named pipes. Both hosting methods store the host they create
 * in the public sunPosHost field. The IsOpen, IsClosed and IsFaulted properties and Close
 * therefore act on whichever host was created last, and they need one to exist. The TCP path gets
 * its binding from GetServiceBinding, which sets maximal quotas and unlimited timeouts. When
 * reliable sessions are on, that binding is rebuilt by CreateBindingWith_MaxPendingChannels_Set to
 * tune the reliable session element. Errors are printed to the console and reported as false or
 * null rather than thrown.
 */
using ProtoBuf.ServiceModel;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;
namespace IxmeRa
{
    public class SunPosHost
    {
        /// <summary>
        /// Stays null until a hosting method runs. A hosting call that fails after construction
        /// leaves here a host that never reached Opened.
        /// </summary>
        public ServiceHost sunPosHost;
        public SunPosHost()
        {
        }

        /// <summary>
        /// Hosts the service using tcp protocol.
        /// </summary>
        /// <param name="serviceInterface">typeof(Interface)</param>
        /// <param name="serviceInstance">new ServiceImplementation()</param>
        /// <param name="hostIP">host ip</param>
        /// <param name="port">tcp port</param>
        /// <param name="servicename">tcp service name</param>
        /// <param name="useReliableSession">use reliable tcp session</param>
        public bool HostTcpService(Type serviceInterface, 
                                   object serviceInstance, 
                                   string hostIP, 
                                   string port, 
                                   string servicename, 
                                   bool useReliableSession = true)                                   
        {
            var url = string.Format("net.tcp://{0}:{1}/{2}", hostIP, port, servicename);
            var uri = new Uri(url);

            try
            {
                // Passing an object instead of a type makes WCF use that one instance for all
                // calls, which requires the service class to be marked InstanceContextMode.Single.
                sunPosHost = new ServiceHost(serviceInstance, uri);

                // Passing isClient false skips the client-only settings. A zero timeout argument
                // yields an unlimited send timeout, which the next line replaces.
                Binding binding = GetServiceBinding(isClient: false, testServiceTimeoutSeconds: 0, useReliableSession: useReliableSession);

                // TimeSpan(days 0, hours 0, minutes 0, seconds 60) is a 60-second send timeout.
                binding.SendTimeout = new TimeSpan(0, 0, 0, 60);
                CustomBinding custBind = new CustomBinding(new BindingElement[]
                {
                    new TcpTransportBindingElement()
                });
                //mex for metadeta services
                //protocol buffer encoding/decoding

                var metaData = new ServiceMetadataBehavior();
                // Metadata is published only through the mex TCP endpoint added below, not over
                // HTTP GET.
                metaData.HttpGetEnabled = false;

                sunPosHost.Description.Behaviors.Add(metaData);


                // ProtoEndpointBehavior switches this endpoint's serialization to protocol
                // buffers; the mex endpoint keeps the default serializer.
                sunPosHost.AddServiceEndpoint(serviceInterface, binding, uri).Behaviors.Add(new ProtoEndpointBehavior());

                sunPosHost.AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexTcpBinding(), "mex");
                
                // Open starts listening. An exception here or anywhere above lands in the catch
                // and returns false.
                sunPosHost.Open();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.Source);
                return false;
            }
        }

        public bool HostNetNamedPipeService(Type serviceInterfaceType, Type serviceImplementedType, Uri serviceUri, string endpointAddress)
        {
            try
            {
                // This path is given a type, so WCF creates service instances according to that
                // type's instance mode. The host is also stored in sunPosHost so that the state
                // properties reflect it.
                ServiceHost service = sunPosHost = new ServiceHost(serviceImplementedType, serviceUri);
                // A relative endpointAddress is resolved against serviceUri, which then needs the
                // net.pipe scheme.
                service.AddServiceEndpoint(serviceInterfaceType, new NetNamedPipeBinding(), endpointAddress);
                service.Open();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        public bool IsOpen
        {
            // Reads the host's live state on every call, so sunPosHost must already be set.
            get { return sunPosHost.State == CommunicationState.Opened; }
        }


        public bool IsClosed
        {
            get { return sunPosHost.State == CommunicationState.Closed; }
        }

        public bool IsFaulted
        {
            get { return sunPosHost.State == CommunicationState.Faulted; }
        }

        public void Close()
        {
            // Only an Opened host is closed; a faulted or never-opened host is left as it is.
            if (sunPosHost != null && IsOpen)
                sunPosHost.Close();
        }

        /// <summary>
        /// The binding used for hosting or connecting the wcf service.
        /// </summary>
        /// <param name="isClient">True for client.False for service</param>
        /// <param name="testServiceTimeoutSeconds">
        /// Using timeout is not recomended in case of long execution tasks like testing.
        /// In such case the timeout should be 0(no limitation)
        /// </param>
        /// <param name="useReliableSession">True for using reliable tcp session</param>
        /// <returns>protocol binding</returns>
        private Binding GetServiceBinding(bool isClient, int testServiceTimeoutSeconds, bool useReliableSession = true)
        {
            try
            {
                // 2147483647 is int.MaxValue, which raises each size limit as far as the property
                // allows. A timeout argument of 0 gives TimeSpan.MaxValue, meaning no limit, while
                // 30 would give a 30-second send timeout. Receive, close and open timeouts are
                // always unlimited.
                var binding = new NetTcpBinding
                {
                    MaxReceivedMessageSize = 2147483647,
                    MaxBufferPoolSize = 2147483647,
                    MaxBufferSize = 2147483647,
                    SendTimeout = (testServiceTimeoutSeconds == 0) ? TimeSpan.MaxValue : new TimeSpan(0, 0, 0, testServiceTimeoutSeconds),
                    ReceiveTimeout = TimeSpan.MaxValue,
                    CloseTimeout = TimeSpan.MaxValue,
                    OpenTimeout = TimeSpan.MaxValue
                };

                
                // Backlog, credential, port sharing and transaction settings apply only on the
                // client side. The service side keeps NetTcpBinding defaults for these, except for
                // the security mode set below for both sides.
                if (isClient)//client side setup
                {
                    binding.ListenBacklog = 2147483647;
                    binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
                    binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;
                    binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    binding.PortSharingEnabled = false;
                    binding.TransactionFlow = false;
                }

                // Set on both sides so client and service bindings agree on transport security.
                binding.Security.Mode = SecurityMode.Transport;

                if (useReliableSession)
                {
                    // Enabling this adds the ReliableSessionBindingElement that
                    // CreateBindingWith_MaxPendingChannels_Set requires.
                    binding.ReliableSession.Enabled = true;
                }

                XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
                quotas.MaxDepth = 2147483647;
                quotas.MaxStringContentLength = 2147483647;
                quotas.MaxArrayLength = 2147483647;
                quotas.MaxBytesPerRead = 2147483647;
                quotas.MaxNameTableCharCount = 2147483647;

                // Assigns ReaderQuotas through reflection, which has the same effect as setting
                // binding.ReaderQuotas directly.
                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

                if (useReliableSession)
                {
                    // NetTcpBinding does not expose MaxPendingChannels, so the binding is
                    // converted to a CustomBinding to reach that setting.
                    return CreateBindingWith_MaxPendingChannels_Set(binding);
                }
                else
                {
                    return binding;
                }
               
            }
            catch (Exception e)
            {
                // Callers receive null instead of an exception.
                Console.WriteLine(e.Message + e.Source + e.InnerException?.ToString());
                return null;
            }
        }

        private Binding CreateBindingWith_MaxPendingChannels_Set(Binding baseBinding)
        {
            // Rejects a binding without reliable sessions. Called from GetServiceBinding, this
            // throw lands in that method's catch and becomes a printed message and null.
            if (baseBinding.CreateBindingElements().Find<ReliableSessionBindingElement>() == null)
            {
                throw new Exception("the base binding does not have ReliableSessionBindingElement");
            }

            // Copies the base binding's elements into a CustomBinding, whose elements can be
            // edited one by one.
            CustomBinding bnew = new CustomBinding(baseBinding);

            var iter = bnew.Elements.GetEnumerator();
            while (iter.MoveNext())
            {
                // Only the reliable session element is changed; every other element passes through
                // as is.
                if (iter.Current is ReliableSessionBindingElement)
                {
                    //solution found in 
                    //http://stackoverflow.com/questions/1226193/wcf-service-configured-for-duplex-connections-fails-with-2-clients
                    var element = (iter.Current as ReliableSessionBindingElement);
                    // Sets a transfer window of 32 messages, up to 8192 retries, and up to 128
                    // reliable channels waiting to be accepted by the listener.
                    element.MaxTransferWindowSize = 32;
                    element.MaxRetryCount = 8192;
                    element.MaxPendingChannels = 128;
                }
            }
            return bnew;
        }
    }
}
