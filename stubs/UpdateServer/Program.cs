// Stand-in for the product's update download server (outside the project), which TelbeVia's
// UpdateHelper reads through MyWebClient: a plain HTTP server on this machine that serves the files
// of one folder. Repeated slashes in a request path are taken as one, as the updater builds its
// addresses with "//" between the parts.
// Usage: mono UpdateServer.exe <folder> [prefix, default http://127.0.0.1:8085/]
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace UpdateServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.WriteLine("Usage: UpdateServer.exe <folder> [prefix]");
                return 1;
            }
            string root = Path.GetFullPath(args[0]);
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:8085/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Serving " + root + " on " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                string path = context.Request.RawUrl.Split('?')[0];
                var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                string file = Path.GetFullPath(Path.Combine(new[] { root }.Concat(parts).ToArray()));
                var response = context.Response;
                try
                {
                    if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                    {
                        byte[] data = File.ReadAllBytes(file);
                        response.ContentType = "application/octet-stream";
                        response.ContentLength64 = data.Length;
                        response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        response.StatusCode = 404;
                    }
                    Console.WriteLine(response.StatusCode + " " + path);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    response.Close();
                }
            }
        }
    }
}
