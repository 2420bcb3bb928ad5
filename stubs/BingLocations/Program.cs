// Stand-in for the Bing Maps Locations service that the frame page asks for an address
// (/REST/v1/Locations/{lat},{lon}). It answers with Bing-shaped XML holding the nearest entry of
// places.tsv (latitude, longitude, address line, locality). Start it with a port, then start
// Vizier XML with http_proxy=http://127.0.0.1:PORT so that its requests come here.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace BingLocations
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            var places = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.tsv"))
                .Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToArray();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine() ?? "";
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    // Bing Maps turns away requests without a valid key; this stub never reads the
                    // query string, so key and output options are ignored and the answer is always
                    // XML.
                    Match m = Regex.Match(requestLine, @"/REST/v1/Locations/(-?[0-9.]+),(-?[0-9.]+)", RegexOptions.IgnoreCase);
                    string status = "404 Not Found", body = "";
                    if (m.Success)
                    {
                        double lat = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                        double lon = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                        string[] p = places.OrderBy(x => Math.Pow(double.Parse(x[0], CultureInfo.InvariantCulture) - lat, 2) + Math.Pow(double.Parse(x[1], CultureInfo.InvariantCulture) - lon, 2)).First();
                        status = "200 OK";
                        // CountryRegion is fixed to Italia for every point, while the real service
                        // gives the country of the address it finds.
                        body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Response xmlns=\"http://schemas.microsoft.com/search/local/ws/rest/v1\"><StatusCode>200</StatusCode>" +
                            "<ResourceSets><ResourceSet><EstimatedTotal>1</EstimatedTotal><Resources><Location><Name>" + SecurityElement.Escape(p[2] + ", " + p[3]) + "</Name>" +
                            "<Address><AddressLine>" + SecurityElement.Escape(p[2]) + "</AddressLine><Locality>" + SecurityElement.Escape(p[3]) + "</Locality><CountryRegion>Italia</CountryRegion></Address>" +
                            "</Location></Resources></ResourceSet></ResourceSets></Response>";
                    }
                    byte[] content = Encoding.UTF8.GetBytes(body);
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/xml; charset=utf-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
        }
    }
}
