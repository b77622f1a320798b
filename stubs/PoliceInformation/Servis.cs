// Replacement for the insurer's PoliceInformation web service, which can't be had here. A small
// HTTP server on 127.0.0.1 that tArex reaches through its own proxy setting (isProxy, with proxy
// set to this server's address), so the insurer's host name is never contacted. It reads its
// policies from a data file given at start (PoliceDetayResult records under one root element)
// and answers the POST that policeTekListeAl and policeListeAl send: PoliceNo and EndorsementNo
// give the SOAP envelope with that policy's PoliceDetayResponse, SDate and EDate the policies
// issued in that range, and a policy it doesn't hold gives 404. It prints a line a request.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using TransferLibrary;

namespace PoliceInformation
{
    public class Servis
    {
        static readonly XmlSerializer kayitSerilestirici = new XmlSerializer(typeof(tArex.PoliceDetayResponsePoliceDetayResult),
            new XmlRootAttribute("PoliceDetayResult") { Namespace = "http://tempuri.org/" });
        static readonly XmlSerializer zarfSerilestirici = new XmlSerializer(typeof(tArex.Envelope));

        readonly List<tArex.PoliceDetayResponsePoliceDetayResult> policeler;
        readonly TcpListener dinleyici;

        public Servis(string veriDosyasi, int port)
        {
            policeler = XDocument.Load(veriDosyasi).Root.Elements()
                .Select(e => (tArex.PoliceDetayResponsePoliceDetayResult)kayitSerilestirici.Deserialize(e.CreateReader())).ToList();
            dinleyici = new TcpListener(IPAddress.Loopback, port);
        }

        public string Adres => "http://127.0.0.1:" + ((IPEndPoint)dinleyici.LocalEndpoint).Port;

        public void Baslat()
        {
            dinleyici.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient istemci = dinleyici.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(d => Cevapla(istemci));
                }
            }) { IsBackground = true }.Start();
        }

        void Cevapla(TcpClient istemci)
        {
            using (istemci)
            using (NetworkStream akis = istemci.GetStream())
            {
                List<byte> baslik = new List<byte>();
                // Only Content-Length frames the request body. A chunked body, which HTTP/1.1
                // allows, is not read.
                while (baslik.Count < 4 || Encoding.ASCII.GetString(baslik.GetRange(baslik.Count - 4, 4).ToArray()) != "\r\n\r\n")
                {
                    int b = akis.ReadByte();
                    if (b < 0)
                        return;
                    baslik.Add((byte)b);
                }
                string[] satirlar = Encoding.ASCII.GetString(baslik.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Func<string, string> deger = ad => satirlar.Skip(1).Where(s => s.StartsWith(ad + ":", StringComparison.OrdinalIgnoreCase))
                    .Select(s => s.Substring(ad.Length + 1).Trim()).FirstOrDefault();
                if (deger("Expect") == "100-continue")
                    Yaz(akis, "HTTP/1.1 100 Continue\r\n\r\n");
                byte[] govde = new byte[int.Parse(deger("Content-Length") ?? "0")];
                for (int okunan = 0; okunan < govde.Length;)
                    okunan += akis.Read(govde, okunan, govde.Length - okunan);

                string cevap = Cevap(JObject.Parse(Encoding.UTF8.GetString(govde)));
                // Every answer carries Connection: close and the connection is disposed, so there
                // is no keep-alive as HTTP/1.1 would allow by default.
                Yaz(akis, cevap == null
                    ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                    : "HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + Encoding.UTF8.GetByteCount(cevap) + "\r\nConnection: close\r\n\r\n" + cevap);
            }
        }

        /// <summary>
        /// The answer to one request's JSON body, or null for a policy it doesn't hold.
        /// </summary>
        string Cevap(JObject istek)
        {
            if (istek["PoliceNo"] != null)
            {
                string policeNo = (string)istek["PoliceNo"], ekNo = (string)istek["EndorsementNo"];
                tArex.PoliceDetayResponsePoliceDetayResult kayit = policeler.FirstOrDefault(p =>
                    p.GENEL_BILGILER.POLICE_NO.ToString() == policeNo && p.GENEL_BILGILER.EKBELGE_NO.ToString() == ekNo);
                Console.WriteLine("Detay: {0} ek {1}: {2}", policeNo, ekNo, kayit == null ? "yok (404)" : "gönderildi");
                return kayit == null ? null : Xml(zarfSerilestirici, new tArex.Envelope()
                {
                    Body = new tArex.EnvelopeBody() { PoliceDetayResponse = new tArex.PoliceDetayResponse() { PoliceDetayResult = kayit } }
                });
            }
            DateTime baslangic = DateTime.ParseExact((string)istek["SDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DateTime bitis = DateTime.ParseExact((string)istek["EDate"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
            List<tArex.PoliceDetayResponsePoliceDetayResult> liste = policeler
                .Where(p => p.GENEL_BILGILER.TANZIM_TARIH.Date >= baslangic && p.GENEL_BILGILER.TANZIM_TARIH.Date <= bitis).ToList();
            Console.WriteLine("Liste: {0:yyyy-MM-dd} - {1:yyyy-MM-dd}: {2} poliçe", baslangic, bitis, liste.Count);
            return "<Envelope xmlns=\"http://schemas.xmlsoap.org/soap/envelope/\"><Body><PoliceListeResponse xmlns=\"http://tempuri.org/\">"
                + string.Concat(liste.Select(p => Xml(kayitSerilestirici, p))) + "</PoliceListeResponse></Body></Envelope>";
        }

        static string Xml(XmlSerializer serilestirici, object nesne)
        {
            StringBuilder metin = new StringBuilder();
            using (XmlWriter yazici = XmlWriter.Create(metin, new XmlWriterSettings() { OmitXmlDeclaration = true }))
            {
                serilestirici.Serialize(yazici, nesne);
            }
            return metin.ToString();
        }

        static void Yaz(Stream akis, string metin)
        {
            byte[] veri = Encoding.UTF8.GetBytes(metin);
            akis.Write(veri, 0, veri.Length);
        }

        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Kullanım: PoliceInformation.exe <veri.xml> [port]");
                return;
            }
            Servis servis = new Servis(args[0], int.Parse(args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["Port"]));
            servis.Baslat();
            Console.WriteLine("PoliceInformation çalışıyor: {0} ({1} poliçe)", servis.Adres, servis.policeler.Count);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
