// Stand-in for the SELLARIO licence server, which is outside the project. It serves the contract the
// client calls (LanraNo.ServiceContract.ILanraNoService, code-first gRPC through protobuf-net.Grpc) on
// this machine and refuses every request: no licence is issued, signed or validated here.
// Start: mono LicenseServer.exe [host] [port]   (default localhost 4430, the port the client uses
// for the settings' ServerPort 443). Point the client at it with LicenseSettings.xml
// (ServerAddress/ServerPort) or, for a new settings file, the appSetting "LicenseServerAddress".
using System;
using System.Linq;
using System.Threading;
using Grpc.Core;
using LanraNo.Data;
using LanraNo.ServiceContract;
using ProtoBuf.Grpc;
using ProtoBuf.Grpc.Configuration;

namespace LicenseServer
{
    public class RefusingLicenseService : ILanraNoService
    {
        public static int Requests;

        public LicenseReply ValidateLanraNo(LicenseRequest licenseRequest, CallContext callContext) => Refuse(licenseRequest);

        public LicenseReply CheckOptionalFeature(LicenseRequest licenseRequest, CallContext callContext) => Refuse(licenseRequest);

        static LicenseReply Refuse(LicenseRequest request)
        {
            Interlocked.Increment(ref Requests);
            Console.WriteLine("Refused {0} for key {1}", request.RequestType, request.LicenseKey);
            return new LicenseReply { IsLicenseValid = false, LicenseBinary = "", ErrorMessage = "Refused by the stand-in licence server." };
        }
    }

    public static class Program
    {
        /// <summary>Starts the server; port 0 takes a free port (read it from the returned server's Ports).</summary>
        public static Server Start(string host = "localhost", int port = 4430)
        {
            var builder = ServerServiceDefinition.CreateBuilder();
            new Binder().Bind<ILanraNoService>(builder, null, new RefusingLicenseService());
            var server = new Server { Services = { builder.Build() }, Ports = { new ServerPort(host, port, ServerCredentials.Insecure) } };
            server.Start();
            return server;
        }

        static void Main(string[] args)
        {
            var server = Start(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? int.Parse(args[1]) : 4430);
            Console.WriteLine("Stand-in licence server (always refuses) listening on {0}:{1}", args.Length > 0 ? args[0] : "localhost", server.Ports.First().BoundPort);
            Thread.Sleep(Timeout.Infinite);
        }

        // Adds each unary method of the contract to a Grpc.Core service (the server-side binding that
        // protobuf-net.Grpc leaves to its hosts).
        class Binder : ServerBinder
        {
            protected override bool TryBind<TService, TRequest, TResponse>(ServiceBindContext bindContext, Method<TRequest, TResponse> method, MethodStub<TService> stub)
            {
                if (method.Type != MethodType.Unary) return false;
                ((ServerServiceDefinition.Builder)bindContext.State).AddMethod(method, stub.CreateDelegate<UnaryServerMethod<TRequest, TResponse>>());
                return true;
            }
        }
    }
}
