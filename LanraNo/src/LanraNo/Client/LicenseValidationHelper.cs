/*
 * Validates, activates and deactivates the license for this machine. Server calls share one lazily
 * created gRPC client and a call context, both held in static fields;
 * CreateGrpcLicenseServiceClient must run just before each ValidateLanraNo call so the deadline in
 * the context is fresh. The server replies with a signed license string, which
 * DeSerializeLicenseBinary checks against a public key file in LicenseHelper.LanraNoFolder and
 * then against the hardware id, the key, the type and the dates. A usable reply is saved as
 * "<hardwareId>.license", which ValidateLicenseFile reads back for offline checks. The WCF client
 * and binding builders set up net.tcp endpoints for the older contract.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.ServiceModel;
using System.Xml.Linq;
using BridaNex;
using LanraNo.Data;
using LanraNo.ServiceContract;
using ProtoBuf.Grpc;

namespace LanraNo.Client
{
    public class LicenseValidationHelper
    {
        /// <summary>
        /// Created on the first request and reused after that; it is set back to null when creation
        /// fails, so the next request tries again.
        /// </summary>
        private static ILanraNoService licenseServiceClient = null;
        /// <summary>
        /// Overwritten by every CreateGrpcLicenseServiceClient call with a new deadline and passed
        /// to the server call that comes right after it.
        /// </summary>
        private static CallContext callContext;
        /// <summary>
        /// Gates forced reactivation in ActivateLicenseOnServer. ForceReactivateLicense clears it
        /// for its nested activation and restores it in a finally block, so the nested call cannot
        /// start a second round.
        /// </summary>
        private static bool TryToForceReactivate = true;

        /// <summary>
        /// Runs checks in a fixed order: public key file present, license parses, RSA signature
        /// matches, detail parses, type not Invalid, hardware id matches, key matches, not a
        /// deactivated subscription, then expiry. The first failing check sets StatusCode. Any
        /// exception yields Invalid and a log entry. Never returns null.
        /// </summary>
        public static LicenseDetail DeSerializeLicenseBinary(string hardwareId, string licenseKey, string licenseBinary)
        {
            // Returned as is when the key file is missing or the license cannot be parsed or
            // verified.
            LicenseDetail ld = new LicenseDetail() { LicenseExpiryType = LicenseType.Invalid, StatusCode = LicenseCode.Invalid };

            try
            {
                // The key file name is built from the product name; a product "X" gives
                // "XPublicKey.xml".
                string publicKeyPath = Path.Combine(LicenseHelper.LanraNoFolder, string.Format("{0}PublicKey.xml", Helper.GetProductName()));

                if (!File.Exists(publicKeyPath))
                {
                    ld.StatusCode = LicenseCode.NoPublicKey; //Cannot validate license due to the missing of public key
                }
                else
                {
                    //Check license validation and license contets
                    License license = License.DeSerializeLicense(licenseBinary);

                    if (license == null)
                    {
                        ld.StatusCode = LicenseCode.CorruptedLicenseFile;
                    }
                    else
                    {
                        // The whole XML key document is passed to the verifier as text.
                        string publicKey = XDocument.Load(publicKeyPath).ToString();
                        string signature = license.Signature;
                        string licenseInfo = license.LicenseInfo;

                        // The signature covers only the LicenseInfo string, so any change to that
                        // payload fails here.
                        if (!RSAHelper.VerifyData(publicKey, licenseInfo, signature))
                        {
                            ld.StatusCode = LicenseCode.CorruptedLicenseFile; //License data has been changed.
                        }
                        else
                        {
                            // Replaces the default object, so HardwareID, ValidationMessage and
                            // the dates now come from the signed payload.
                            ld = LicenseDetail.DeSerializeLicenseDetail(licenseInfo);

                            if (ld == null)
                            {
                                // The payload was correctly signed but could not be read as a
                                // detail.
                                ld = new LicenseDetail() { LicenseExpiryType = LicenseType.Invalid, StatusCode = LicenseCode.CorruptedLicenseFile };
                            }
                            else if (ld.LicenseExpiryType == LicenseType.Invalid)
                            {
                                // The payload's detail, including any server ValidationMessage, is
                                // kept; ActivateLicenseOnServer inspects that message.
                                ld.StatusCode = LicenseCode.Invalid;
                            }
                            else if (hardwareId != ld.HardwareID)
                            {
                                // Plain string equality, so the comparison is case-sensitive.
                                ld.StatusCode = LicenseCode.FileInvalidForComputer; //License file is invalid for this computer.
                            }
                            else if (licenseKey != ld.LicenseKey)
                            {
                                ld.StatusCode = LicenseCode.KeyNotMatchingToFile; //License key is not matching to the license file
                            }
                            else if (ld.LicenseExpiryType == LicenseType.DeactivatedSub)
                            {
                                ld.StatusCode = LicenseCode.Deactivated; //License is permanently deactivated
                            }
                            else
                            {
                                //Check license expiry
                                if (ld.LicenseExpiryType == LicenseType.Trial && ld.ExpiryDate.Date < DateTime.Now.Date)
                                {
                                    // Compares calendar dates only, so a trial whose expiry date
                                    // is today is still valid.
                                    ld.StatusCode = LicenseCode.ExpiredTrial;
                                }
                                else if (ld.LicenseExpiryType == LicenseType.Expired) //It is an expired subscription without internet access
                                {
                                    ld.StatusCode = LicenseCode.Expired;
                                }
                                else //valid
                                {
                                    //Normal state
                                    ld.StatusCode = LicenseCode.Valid;

                                    //Validation code
                                    if (ld.LicenseExpiryType != LicenseType.Trial)
                                    {
                                        DateTime now = DateTime.Now;
                                        // Every non-trial type, Full included, goes through these
                                        // checks. Example: OfflineDays 30 and activation on day 0.
                                        // After the same time on day 30 the status is
                                        // ValidOverDue, after day 28 it is ValidDue, and before
                                        // that it is Valid. Being past ExpiryDate's date also
                                        // gives ValidOverDue.
                                        if (now.Date > ld.ExpiryDate.Date || now > ld.ActivationTime.AddDays(ld.OfflineDays))
                                        {
                                            ld.StatusCode = LicenseCode.ValidOverDue; //valid but over due, for subscription plan only
                                        }
                                        else if (now > ld.ActivationTime.AddDays(ld.OfflineDays - 2))
                                        {
                                            ld.StatusCode = LicenseCode.ValidDue; //valid but due, for subscription plan only
                                        }
                                    }
                                } //end of valid
                            } //end of hardwareId check
                        } //end of verify signature
                    } //end of restore license
                }
            }
            catch (Exception e)
            {
                // Overrides any code already set, even when ld already holds the deserialized
                // detail.
                ld.StatusCode = LicenseCode.Invalid;
                ld.ValidationMessage = "Unknown error when validating license.";
                LicenseHelper.LogErrorMessage(ld.ValidationMessage + e.Message);
            }

            return ld;
        }

        /// <summary>
        /// Reads "&lt;hardwareID&gt;.license" from LanraNoFolder and validates it. A missing file
        /// returns NoLicenseFile without logging. Every non-Valid result is logged, including
        /// ValidDue and ValidOverDue.
        /// </summary>
        public static LicenseDetail ValidateLicenseFile(string hardwareID, string licenseKey)
        {
            //Check license file
            string licenseFilename = string.Format("{0}.license", hardwareID);
            string licenseFilePath = Path.Combine(LicenseHelper.LanraNoFolder, licenseFilename);
            if (!File.Exists(licenseFilePath))
            {
                return new LicenseDetail() { LicenseKey = licenseKey, LicenseExpiryType = LicenseType.Invalid, StatusCode = LicenseCode.NoLicenseFile };
            }

            //Validate license file
            string licenseData = File.ReadAllText(licenseFilePath);

            LicenseDetail ld = DeSerializeLicenseBinary(hardwareID, licenseKey, licenseData);
            if (ld.StatusCode != LicenseCode.Valid) LicenseHelper.LogErrorMessage(string.Format(@"License Status Code: {0}. {1}", ld.StatusCode, ld.GetStatusMessage()));
            return ld;
        }

        /// <summary>
        /// Returns 0 when the server reports a valid license and 1 when it does not. Any exception,
        /// including a connection failure, returns -10, which is LicenseCode.Invalid cast to int,
        /// so callers see three distinct values.
        /// </summary>
        public static int CheckTrialLicense(LicenseSettings licenseSettings)
        {
            try
            {
                // Sets up the shared client and the call context before the call below uses them.
                LanraNo.Data.LicenseRequest licenseRequest = CreateGrpcLicenseServiceClient(licenseSettings, RequestType.CheckTrial);
                LicenseReply reply = licenseServiceClient.ValidateLanraNo(licenseRequest, callContext);
                return reply.IsLicenseValid ? 0 : 1;
            }
            catch
            {
                return (int)LicenseCode.Invalid;
            }

        }

        /// <summary>
        /// Sends an ActivateLicense request, validates the returned license locally and saves it
        /// when its type is not Invalid. An empty hardware id returns InvalidHardwareId before any
        /// network call. A failed call returns FailedToConnect, and a reply with no license returns
        /// the default Invalid result.
        /// </summary>
        public static LicenseDetail ActivateLicenseOnServer(LicenseSettings licenseSettings)
        {
            LicenseDetail result = new LicenseDetail() { LicenseExpiryType = LicenseType.Invalid, StatusCode = LicenseCode.Invalid };

            if (string.IsNullOrWhiteSpace(licenseSettings.HardwareId))
            {
                result.StatusCode = LicenseCode.InvalidHardwareId;
                return result;
            }

            try
            {
                // Stays empty when the call throws; the check below relies on that to stop early.
                string serverLicense = "";
                LanraNo.Data.LicenseRequest licenseRequest = CreateGrpcLicenseServiceClient(licenseSettings, RequestType.ActivateLicense);

                try
                {
                    LicenseReply reply = licenseServiceClient.ValidateLanraNo(licenseRequest, callContext);
                    serverLicense = reply.LicenseBinary;
                }
                catch (Grpc.Core.RpcException we)
                {
                    result.StatusCode = LicenseCode.FailedToConnect;
                    LicenseHelper.LogErrorMessage(String.Format("Failed to connect SELLARIO license server. {0}\n", we.StatusCode));
                }
                catch (Exception we)
                {
                    result.StatusCode = LicenseCode.FailedToConnect;
                    LicenseHelper.LogErrorMessage("Failed to connect SELLARIO license server.\n" + we.Message);
                }

                // Covers both a failed call, where StatusCode is already FailedToConnect, and a
                // reply without a license, where it is still Invalid.
                if (string.IsNullOrWhiteSpace(serverLicense))
                {
                    return result;
                }

                //De-serialise
                try
                {
                    result = DeSerializeLicenseBinary(licenseSettings.HardwareId, licenseSettings.LicenseKey, serverLicense);

                    // Only an Invalid type can trigger reactivation; other failure codes are
                    // returned unchanged.
                    if (result.LicenseExpiryType == LicenseType.Invalid)
                    {

                        // Matches the start of the server's message in the signed payload. The
                        // flag is false while ForceReactivateLicense runs its nested activation,
                        // which stops that activation from trying again.
                        if (TryToForceReactivate && result.ValidationMessage.StartsWith("The License Key is already in use on"))
                        {
                            //Should permitted ONLY ONCE to prevent potential infiniate loop
                            result = ForceReactivateLicense(null, licenseSettings, result);
                        }
                    }
                    else
                    {
                        //Save
                        string licensefileName = licenseSettings.HardwareId + ".license";
                        // Stores the raw server string, overwriting any earlier file for this
                        // hardware id, so ValidateLicenseFile can verify the signature again
                        // later.
                        File.WriteAllText(Path.Combine(LicenseHelper.LanraNoFolder, licensefileName), serverLicense);
                    }
                }
                catch (Exception ex)
                {
                    // A failed write is only logged; the validated result is still returned.
                    LicenseHelper.LogErrorMessage("Error occurred when saving the new license file. \n" + ex.Message);
                }

                return result;
            }
            catch (Exception ex)
            {
                // Reached when building the gRPC client throws; the result still carries the
                // default Invalid code.
                LicenseHelper.LogErrorMessage("Error occurred when validating license.\n" + ex.Message);
                return result;
            }

        }

        /// <summary>
        /// Follows the same steps as activation but sends a DeactivateLicense request and never
        /// reactivates. Any reply whose type is not Invalid overwrites the local file, so later
        /// offline checks read the state the server returned.
        /// </summary>
        public static LicenseDetail DeactivateLicenseOnServer(LicenseSettings licenseSettings)
        {
            LicenseDetail result = new LicenseDetail() { LicenseExpiryType = LicenseType.Invalid, StatusCode = LicenseCode.Invalid };

            if (string.IsNullOrWhiteSpace(licenseSettings.HardwareId))
            {
                result.StatusCode = LicenseCode.InvalidHardwareId;
                return result;
            }

            try
            {
                string serverLicense = "";

                LanraNo.Data.LicenseRequest licenseRequest = CreateGrpcLicenseServiceClient(licenseSettings, RequestType.DeactivateLicense);

                try
                {
                    LicenseReply reply = licenseServiceClient.ValidateLanraNo(licenseRequest, callContext);
                    serverLicense = reply.LicenseBinary;
                }
                catch (Grpc.Core.RpcException we)
                {
                    result.StatusCode = LicenseCode.FailedToConnect;
                    LicenseHelper.LogErrorMessage(String.Format("Failed to connect SELLARIO license server. {0}\n", we.StatusCode));
                }
                catch (Exception we)
                {
                    result.StatusCode = LicenseCode.FailedToConnect;
                    LicenseHelper.LogErrorMessage("Failed to connect SELLARIO license server.\n" + we.Message);
                }

                if (string.IsNullOrWhiteSpace(serverLicense))
                {
                    return result;
                }

                try
                {
                    //Check license validation and license contents
                    result = DeSerializeLicenseBinary(licenseSettings.HardwareId, licenseSettings.LicenseKey, serverLicense);

                    if (result.LicenseExpiryType != LicenseType.Invalid)
                    {
                        //Save
                        string licensefileName = licenseSettings.HardwareId + ".license";
                        File.WriteAllText(Path.Combine(LicenseHelper.LanraNoFolder, licensefileName), serverLicense);
                    }
                }
                catch (Exception ex)
                {
                    LicenseHelper.LogErrorMessage("Error occurred when saving the new license file.\n" + ex.Message);
                }

                return result;
            }
            catch
            {
                // Any exception, including one from client creation, returns the default or
                // hardware-id result.
                return result;
            }
        }

        /// <summary>
        /// serverAddress[0] is the host and serverAddress[1] is the port as text. On macOS the port
        /// goes up by one and the path becomes LicenseServiceMac. The list is changed in place, so
        /// each call with the same list on macOS adds one more. Any exception, such as a list with
        /// fewer than two entries, returns null.
        /// </summary>
        public static LicenseServiceClient CreateLicenseServiceClient(List<string> serverAddress, int serviceTimeoutInSeconds = 60) //Using port array in case the first is busy
        {
            try
            {
                bool useReliableSession = true;
                string serviceLocation = "LicenseService";
                if (Helper.PlatFormID == PlatformID.MacOSX)
                {
                    useReliableSession = false; //Mac (Mono) can not handle a reliable session.
                    serviceLocation = "LicenseServiceMac";

                    //Increase port number by one to call another new service path on server
                    int port;
                    // A port that fails to parse stays 0 and becomes 1 after the increment.
                    int.TryParse(serverAddress[1], out port);
                    port++;
                    serverAddress[1] = port.ToString();
                }

                System.ServiceModel.Channels.Binding binding = GetServiceBinding(isClient: true,
                                                                                  testServiceTimeoutSeconds: serviceTimeoutInSeconds,
                                                                                  useReliableSession: useReliableSession);

                EndpointAddress endpoint = new EndpointAddress(string.Format("net.tcp://{0}:{1}/IxmeRa/{2}/", serverAddress[0], serverAddress[1], serviceLocation));
                // A new callback object lets the duplex contract call back into this client.
                return new LicenseServiceClient(new InstanceContext(new LicenseContractCallback()), binding, endpoint);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error when creating LicenseServiceClient\n" + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Same endpoint scheme as the list overload, but the macOS port increment stays local and
        /// the settings are not changed.
        /// </summary>
        public static LicenseServiceClient CreateLicenseServiceClient(LicenseSettings licenseSettings) //Using port array in case the first is busy
        {
            try
            {
                bool useReliableSession = true;
                string serviceLocation = "LicenseService";
                int port = licenseSettings.ServerPort;
                if (Helper.PlatFormID == PlatformID.MacOSX)
                {
                    useReliableSession = false; //Mac (Mono) can not handle a reliable session.
                    serviceLocation = "LicenseServiceMac";
                    port++;
                }
                // Example: a setting of 0 gives 10 seconds and 45 gives 45. Because the value is
                // never 0, the unlimited send timeout in GetServiceBinding never applies here.
                int timeoutSec = Math.Max(10, licenseSettings.TimeoutInSeconds); //most often the time out setting is zero

                System.ServiceModel.Channels.Binding binding = GetServiceBinding(isClient: true,
                                                                                testServiceTimeoutSeconds: timeoutSec,
                                                                                useReliableSession: useReliableSession);

                EndpointAddress endpoint = new EndpointAddress(string.Format("net.tcp://{0}:{1}/IxmeRa/{2}/", licenseSettings.ServerAddress, port, serviceLocation));
                return new LicenseServiceClient(new InstanceContext(new LicenseContractCallback()), binding, endpoint);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error when creating LicenseServiceClient\n" + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the request to send. As side effects it resets callContext with a new deadline
        /// and creates the gRPC client if there is none yet.
        /// </summary>
        public static LanraNo.Data.LicenseRequest CreateGrpcLicenseServiceClient(LicenseSettings licenseSettings, RequestType requestType)
        {
            try
            {
                // The deadline is an absolute UTC time counted from now, so this must run just
                // before the call. A timeout setting of 0 gives now plus 10 seconds.
                DateTime deadline = DateTime.UtcNow.AddSeconds(Math.Max(10, licenseSettings.TimeoutInSeconds)); //most often the time out setting is zero
                var callOptions = CallContext.Default.CallOptions.WithDeadline(deadline);
                // CallOptions converts to a CallContext. Any failure is ignored and the previous
                // context stays in use.
                callContext = callOptions; // send options
            }
            catch
            {

            }

            // After the first success the same channel is reused even if later settings name
            // another address or port.
            if (licenseServiceClient == null)
            {
                // Send and receive limits are LicenseHelper.MessageLength megabytes; a value of 4
                // gives 4 * 1024 * 1024 = 4194304 bytes.
                try
                {
                    //Register service
                    List<Grpc.Core.ChannelOption> options = new List<Grpc.Core.ChannelOption>()
                    {
                        new Grpc.Core.ChannelOption("grpc.max_send_message_length", LicenseHelper.MessageLength * 1024 * 1024),
                        new Grpc.Core.ChannelOption("grpc.max_receive_message_length", LicenseHelper.MessageLength * 1024 * 1024),
                    };


                    // Port 443 is replaced by 4430 and every other port is used as given. Insecure
                    // credentials make this a plaintext channel.
                    int port = (licenseSettings.ServerPort != 443) ? licenseSettings.ServerPort : 4430; //"ssl/tls negotiation failed": https://github.com/grpc/grpc/issues/19195
                    licenseServiceClient = ProtoBuf.Grpc.Client.GrpcClientFactory.CreateGrpcService<ILanraNoService>(new Grpc.Core.Channel(licenseSettings.ServerAddress, port, Grpc.Core.ChannelCredentials.Insecure, options));
                }
                catch (Exception ex)
                {
                    LicenseHelper.LogErrorMessage("Error when creating LanraNoServiceClient\n" + ex.ToString());
                    licenseServiceClient = null;
                    // Rethrown so the caller's catch block sets its own status and return value.
                    throw ex;
                }
            }

            return CreateLicenseRequest(licenseSettings, requestType);
        }

        /// <summary>
        /// Copies the identifying fields from the settings, adds the running assembly version, and
        /// sends an empty Tag.
        /// </summary>
        static LanraNo.Data.LicenseRequest CreateLicenseRequest(LicenseSettings licenseSettings, RequestType requestType)
        {
            return new LanraNo.Data.LicenseRequest()
            {
                LicenseKey = licenseSettings.LicenseKey,
                HardwareId = licenseSettings.HardwareId,
                MachineName = licenseSettings.MachineName,
                ProductType = licenseSettings.ProductType,
                RequestType = requestType,
                SoftwareVersion = Helper.GetAssemblyVersion(),
                Tag = ""
            };
        }

        /// <summary>
        /// Handles a key reported as in use elsewhere. The detail's HardwareID may list several
        /// ids. For each id that has a local license file valid for this key and activated within
        /// the last 30 minutes, it sends a deactivate request and then runs activation once more.
        /// If no id qualifies, or any other exception occurs, the original detail is returned.
        /// </summary>
        private static LicenseDetail ForceReactivateLicense(LicenseServiceClient lsc, LicenseSettings licenseSettings, LicenseDetail licenseDetail)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(licenseDetail.HardwareID))
                {
                    //Can't do anything
                    return licenseDetail;
                }

                // Splits on the characters ',' and ' ', so "A, B" gives "A", "" and "B". The empty
                // entry maps to the file name ".license" and is skipped unless such a file exists.
                string[] hList = licenseDetail.HardwareID.Split(", ".ToCharArray());
                foreach (string hid in hList)
                {
                    string licenseFile = Path.Combine(LicenseHelper.LanraNoFolder, hid + ".license");

                    if (!File.Exists(licenseFile))
                    {
                        continue; //to the next item of hardware id list
                    }

                    LicenseDetail oldDetail = ValidateLicenseFile(hid, licenseSettings.LicenseKey);

                    if (oldDetail == null || !oldDetail.IsValid(false)) //Don't consider the Trial is valid or not in here
                    {
                        continue; //to the next item of hardware id list
                    }

                    // Example: an old license activated at 10:00 qualifies up to 10:30 and is
                    // skipped from 10:31 on.
                    if (oldDetail.ActivationTime.AddMinutes(30) >= DateTime.Now)
                    {
                        //Unable to force close the old license's event. It is recommended to retry.
                        //Deactivate the license which generated within 30 mins with the service
                        try
                        {
                            // Only a TimeoutException is swallowed here, and the loop then moves
                            // to the next id. Any other exception goes to the outer catch and ends
                            // the loop.
                            LicenseHelper.LogErrorMessage("Trying to deactivate the license from the old hardware id: " + hid);

                            LanraNo.Data.LicenseRequest licenseRequest = CreateGrpcLicenseServiceClient(licenseSettings, RequestType.DeactivateLicense);
                            // The reply is not inspected; reactivation below goes ahead whatever
                            // the server answered.
                            LicenseReply reply = licenseServiceClient.ValidateLanraNo(licenseRequest, callContext);
                            // Cleared before the nested activation so its Invalid branch cannot
                            // come back here.
                            TryToForceReactivate = false;

                            LicenseHelper.LogErrorMessage("Trying to reactivate the license with hardware id: " + licenseSettings.HardwareId);
                            // The finally block runs after this call returns, so the flag is true
                            // again by the time the caller gets the result.
                            return ActivateLicenseOnServer(licenseSettings);
                        }
                        catch (System.TimeoutException)
                        {
                            //IGNORE
                        }
                        finally
                        {
                            TryToForceReactivate = true;
                        }
                    }
                }
            }
            catch
            {
                //Ignore
            }

            return licenseDetail;
        }

        private static System.ServiceModel.Channels.Binding GetServiceBinding(bool isClient, int testServiceTimeoutSeconds, bool useReliableSession = true)
        {
            try
            {
                // Message and buffer sizes are unlimited. A timeout of 60 gives a one-minute send
                // timeout, while 0 gives TimeSpan.MaxValue. Receive, open and close timeouts are
                // always TimeSpan.MaxValue.
                NetTcpBinding binding = new NetTcpBinding()
                {
                    MaxReceivedMessageSize = Int32.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxBufferSize = Int32.MaxValue,
                    SendTimeout = testServiceTimeoutSeconds == 0 ? System.TimeSpan.MaxValue : new System.TimeSpan(0, 0, 0, testServiceTimeoutSeconds),
                    ReceiveTimeout = System.TimeSpan.MaxValue,
                    CloseTimeout = System.TimeSpan.MaxValue,
                    OpenTimeout = System.TimeSpan.MaxValue,
                };

                if (isClient)
                {
                    binding.ListenBacklog = Int32.MaxValue;

                    binding.Security.Message.ClientCredentialType = MessageCredentialType.None;
                    binding.Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;
                    binding.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                    binding.PortSharingEnabled = false;
                    binding.TransactionFlow = false;
                }

                // Applies to both the client and the server binding.
                binding.Security.Mode = SecurityMode.None;

                if (useReliableSession)
                {
                    binding.ReliableSession.Enabled = true;
                }

                System.Xml.XmlDictionaryReaderQuotas quotas = new System.Xml.XmlDictionaryReaderQuotas()
                {
                    MaxDepth = Int32.MaxValue,
                    MaxStringContentLength = Int32.MaxValue,
                    MaxArrayLength = Int32.MaxValue,
                    MaxBytesPerRead = Int32.MaxValue,
                    MaxNameTableCharCount = Int32.MaxValue,
                };

                // ReaderQuotas is set by reflection. If the property cannot be found, the
                // exception is caught below and null is returned.
                binding.GetType().GetProperty("ReaderQuotas").SetValue(binding, quotas, null);

                if (useReliableSession)
                {
                    // Only a reliable-session binding is wrapped, because the wrapper requires
                    // that element.
                    return CreateBindingWith_MaxPendingChannels_Set(binding);
                }
                else
                {
                    return binding;
                }
            }
            catch (Exception e)
            {
                // On any error null is returned and the client builders receive a null binding.
                Console.WriteLine(e.Message + e.Source + (e.InnerException != null ? e.InnerException.ToString() : ""));
                return null;
            }
        }

        /// <summary>
        /// Converts to a CustomBinding because the reliable-session tuning values are only
        /// reachable on its binding element. It throws when the base binding has no such element,
        /// which GetServiceBinding avoids by calling it only when the session is enabled.
        /// </summary>
        private static System.ServiceModel.Channels.Binding CreateBindingWith_MaxPendingChannels_Set(System.ServiceModel.Channels.Binding baseBinding)
        {
            if (baseBinding.CreateBindingElements().Find<System.ServiceModel.Channels.ReliableSessionBindingElement>() == null)
                throw new Exception("the base binding does not have ReliableSessionBindingElement"); //or you can add one to the collection

            // The custom binding gets its own element collection, so the changes below leave
            // baseBinding as it was.
            var customBinding = new System.ServiceModel.Channels.CustomBinding(baseBinding);

            var enumerator = customBinding.Elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current is System.ServiceModel.Channels.ReliableSessionBindingElement)
                {
                    var reliableSessionElement = enumerator.Current as System.ServiceModel.Channels.ReliableSessionBindingElement;
                    // Allows 32 messages in the transfer window, 8192 retries and 128 pending
                    // channels.
                    reliableSessionElement.MaxTransferWindowSize = 32;
                    reliableSessionElement.MaxRetryCount = 64 * 128; //8192 times
                    reliableSessionElement.MaxPendingChannels = 128;
                }
            }

            return customBinding;
        }
    }
}
