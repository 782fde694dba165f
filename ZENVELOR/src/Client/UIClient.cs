/*
 * Manages one local service process and a WCF duplex proxy to it. StartService launches the
 * executable beside the running assembly, passing a port and a mutex id, and reuses the process
 * while it is alive. CreateDuplexProxy connects over net.tcp with a binding from
 * GetServiceBinding. That binding uses very large message quotas, Windows transport security and a
 * reliable session. When the reliable session is on, CreateBindingWith_MaxPendingChannels_Set
 * wraps the binding in a CustomBinding so its reliable-session limits can be tuned.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using System.Net.Security;
using BridaNex;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.Client
{
    public class UIClient
    {
        public Process ServiceProcess { get; set; }
        public ClientCallback Callback { get; set; }
        public RasterizeServiceClient Proxy { get; set; }

        public UIClient()
        {
            // Proxy callbacks do not arrive here. They go to the sender passed to
            // CreateDuplexProxy.
            Callback = new ClientCallback();
        }

        public bool StartService(string port, string mutexId, string servicePath)
        {
            try
            {
                // A process that is still running is reused without a restart. One that has exited
                // is replaced.
                if (ServiceProcess != null)
                {
                    if (!ServiceProcess.HasExited)
                        return true;
                }

                // A relative servicePath is resolved against the folder of the executing assembly.
                // Path.Combine keeps an absolute path as it is.
                servicePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), servicePath);
                // The arguments are the port followed by the quoted mutex id, for example: 8000
                // "someId".
                ServiceProcess = Process.Start(servicePath, string.Format("{0} \"{1}\"", port, mutexId));
                // Waits a fixed second for the service to come up. Readiness is not checked.
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the process reference is cleared, so the next
                // call tries a fresh launch.
                Helper.Logger.Log(ex);
                ServiceProcess = null;
                return false;
            }
            return true;
        }

        public void CreateDuplexProxy(object sender, string serviceName, string hostIp, string port, int testServiceTimeoutSeconds)
        {
            var binding = GetServiceBinding(isClient: true, testServiceTimeoutSeconds: testServiceTimeoutSeconds);
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/IxmeRa/{2}/", hostIp, port, serviceName));
            Proxy = new RasterizeServiceClient(new InstanceContext(sender), binding, address);

            // A timeout of 0 means no limit: the operation timeout becomes TimeSpan.MaxValue here,
            // and the binding's send timeout does the same.
            if (testServiceTimeoutSeconds == 0)
            {
                this.Proxy.InnerDuplexChannel.OperationTimeout = TimeSpan.MaxValue;
            }
        }

        private Binding GetServiceBinding(bool isClient, int testServiceTimeoutSeconds, bool useReliableSession = true)
        {
            try
            {
                // Quotas are set to int.MaxValue so large payloads pass. Only the send timeout
                // depends on testServiceTimeoutSeconds; the other timeouts are unlimited.
                var netBinding = new NetTcpBinding()
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    MaxBufferPoolSize = int.MaxValue,
                    MaxBufferSize = int.MaxValue,
                    SendTimeout = testServiceTimeoutSeconds == 0 ? TimeSpan.MaxValue : new TimeSpan(0, 0, 0, testServiceTimeoutSeconds),
                    ReceiveTimeout = TimeSpan.MaxValue,
                    CloseTimeout = TimeSpan.MaxValue,
                    OpenTimeout = TimeSpan.MaxValue,
                };

                // These settings are applied only when building a client binding, which is the
                // only way CreateDuplexProxy asks for one.
                if (isClient)
                {
                    netBinding.ListenBacklog = int.MaxValue;
                    netBinding.Security.Message.ClientCredentialType = MessageCredentialType.None;
                    netBinding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                    netBinding.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                    netBinding.PortSharingEnabled = false;
                    netBinding.TransactionFlow = false;
                }
                // Transport security (Windows credentials, signed and encrypted), as the service's binding in TcpHost has.
                netBinding.Security.Mode = SecurityMode.Transport;

                if (useReliableSession)
                    netBinding.ReliableSession.Enabled = true;

                var readerQuotas = new XmlDictionaryReaderQuotas()
                {
                    MaxDepth = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue                    
                };

                // Sets ReaderQuotas through reflection.
                netBinding.GetType().GetProperty("ReaderQuotas").SetValue(netBinding, readerQuotas, null);

                if (useReliableSession)
                {
                    // A reliable-session binding is returned as a CustomBinding, not as the
                    // NetTcpBinding itself.
                    return CreateBindingWith_MaxPendingChannels_Set(netBinding); 
                }

                return netBinding;
            }
            catch (Exception ex)
            {
                // Any error is printed and null is returned, so CreateDuplexProxy would then build
                // the proxy with a null binding.
                Console.WriteLine(ex.Message + ex.Source + ex.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Throws when the binding has no reliable-session element. Otherwise it copies the binding
        /// into a CustomBinding, whose elements can be changed one by one.
        /// </summary>
        private Binding CreateBindingWith_MaxPendingChannels_Set(Binding baseBinding)
        {
            if (baseBinding.CreateBindingElements().Find<ReliableSessionBindingElement>() == null)
                throw new Exception("the base binding does not have ReliableSessionBindingElement");

            var customBinding = new CustomBinding(baseBinding);

            var be = customBinding.Elements.GetEnumerator();
            while (be.MoveNext())
            {
                if (be.Current is ReliableSessionBindingElement)
                {
                    var temp = be.Current as ReliableSessionBindingElement;

                    // Every reliable-session element found gets a transfer window of 32, a retry
                    // count of 8192 and up to 128 pending channels.
                    temp.MaxTransferWindowSize = 32;
                    temp.MaxRetryCount = 8192;
                    temp.MaxPendingChannels = 128;
                }
            }

            return customBinding;
        }        
    }    
}
