/*
 * Base class for the test classes. Its constructor sets every test thread to tr-TR with a fixed
 * dd.MM.yyyy short date. Its static members start one Havuz lazily on a free loopback port and
 * share it for the whole run. Bekle polls for effects that happen in the background, and Tablo
 * writes a minimal .xlsx package for spreadsheet-reading tests. Parallel test runs are disabled,
 * so the shared pool and the process-wide default culture are never changed by two tests at once.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.ServiceModel;
using System.Text;
using System.Threading;
using PoliceServisi;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TransferLibrary.Tests
{
    /// <summary>
    /// Shared by the tests: the tr-TR culture of the agency's machines, one pool replacement
    /// hosted for the whole run, spreadsheets written from rows, and a bounded wait.
    /// </summary>
    public abstract class Ortak
    {
        /// <summary>
        /// Lazy runs this factory once, thread-safely, on the first read of Havuz or HavuzAdresi.
        /// If Baslat throws, the exception is cached and every later read rethrows it.
        /// </summary>
        static readonly Lazy<Tuple<Havuz, EndpointAddress>> havuz = new Lazy<Tuple<Havuz, EndpointAddress>>(() =>
        {
            string adres = BosAdres();
            Havuz yeni = new Havuz();
            Havuz.Baslat(yeni, adres);
            // The client address is built from the same string passed to Baslat, so both sides use
            // the same port.
            return Tuple.Create(yeni, new EndpointAddress(adres));
        });

        protected Ortak()
        {
            CultureInfo turkce = new CultureInfo("tr-TR");
            turkce.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
            // Setting DefaultThreadCurrentCulture as well covers threads started later, not only
            // the test's own thread.
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = turkce;
        }

        protected static Havuz Havuz => havuz.Value.Item1;
        protected static EndpointAddress HavuzAdresi => havuz.Value.Item2;

        /// <summary>
        /// A pool address on a free loopback port.
        /// </summary>
        protected static string BosAdres()
        {
            // Port 0 makes the system pick a free port. The port is released again before the pool
            // binds, so it is free only at the moment it is checked.
            TcpListener dinleyici = new TcpListener(IPAddress.Loopback, 0);
            dinleyici.Start();
            int port = ((IPEndPoint)dinleyici.LocalEndpoint).Port;
            dinleyici.Stop();
            return "http://127.0.0.1:" + port + "/PoliceService";
        }

        protected static void Bekle(Func<bool> kosul)
        {
            // At most 100 checks, 100 ms apart, about ten seconds. On timeout it returns quietly
            // and leaves the failure to the caller's assertion.
            for (int i = 0; i < 100 && !kosul(); i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Writes a one-sheet .xlsx: a string cell as text, a number as a number, null as empty.
        /// </summary>
        protected static string Tablo(params object[][] satirlar)
        {
            // A GUID name keeps parallel files apart; the file is left in the temp folder for the
            // caller.
            string yol = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            const string paket = "http://schemas.openxmlformats.org/package/2006/relationships";
            const string belge = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            StringBuilder sayfa = new StringBuilder("<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>");
            for (int i = 0; i < satirlar.Length; i++)
            {
                sayfa.Append("<row r=\"" + (i + 1) + "\">");
                for (int j = 0; j < satirlar[i].Length; j++)
                {
                    // The column letter is 'A' + j, so row i=0, cell j=2 becomes "C1". A row needs
                    // at most 26 cells for these to stay single letters.
                    string hucre = (char)('A' + j) + (i + 1).ToString();
                    object deger = satirlar[i][j];
                    // Strings are stored inline, so no shared-strings part is needed. Other values
                    // use the invariant culture, so 1.5 is never written as 1,5 under tr-TR. A
                    // null writes no cell at all.
                    if (deger is string)
                        sayfa.Append("<c r=\"" + hucre + "\" t=\"inlineStr\"><is><t>" + SecurityElement.Escape((string)deger) + "</t></is></c>");
                    else if (deger != null)
                        sayfa.Append("<c r=\"" + hucre + "\"><v>" + Convert.ToString(deger, CultureInfo.InvariantCulture) + "</v></c>");
                }
                sayfa.Append("</row>");
            }
            sayfa.Append("</sheetData></worksheet>");
            // Five parts make a readable package: content types, the package link to the workbook,
            // a workbook listing one sheet, the workbook link to that sheet, and the sheet itself.
            using (ZipArchive zip = ZipFile.Open(yol, ZipArchiveMode.Create))
            {
                Yaz(zip, "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Yaz(zip, "_rels/.rels", "<Relationships xmlns=\"" + paket + "\"><Relationship Id=\"rId1\" Type=\"" + belge + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Yaz(zip, "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"" + belge + "\"><sheets><sheet name=\"Sayfa1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Yaz(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"" + paket + "\"><Relationship Id=\"rId1\" Type=\"" + belge + "/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                Yaz(zip, "xl/worksheets/sheet1.xml", sayfa.ToString());
            }
            return yol;
        }

        static void Yaz(ZipArchive zip, string ad, string icerik)
        {
            // No byte order mark is written. Disposing the writer closes each entry before the
            // next one is created, which a ZipArchive in Create mode requires.
            using (StreamWriter yazici = new StreamWriter(zip.CreateEntry(ad).Open(), new UTF8Encoding(false)))
            {
                yazici.Write(icerik);
            }
        }
    }
}
