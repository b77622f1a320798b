/*
 * Runs one policy transfer from the command line and reports the result. Main picks the transfer
 * by the first argument and gives it the file path from the second and the pool address from the
 * app settings. It then calls the transfer method, which returns the list of policies it built.
 * The pool's answer arrives on another thread and raises the saved count later, so Main polls that
 * count through Bekle before Yaz prints the counters and each policy.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.Threading;
using TransferLibrary;
using TransferLibrary.ServicePolice;

namespace Ornek
{
    /// <summary>
    /// Plays the agency program's part: sets a transfer's fields, runs it, waits a bounded time
    /// for the pool's answer and prints what came back.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // Exactly two arguments are needed, the command and the file; anything else prints
            // usage and exits with 1 before any culture or endpoint is set up.
            if (args.Length != 2)
            {
                Console.WriteLine("Kullanım: Ornek.exe gnc <dosya.xlsx|dosya.xls> | hepiyi <dosya.json> | arex <dosya.xlsx>");
                return 1;
            }
            // tr-TR as on the agency's Windows machines, whose short date is dd.MM.yyyy; Mono's
            // tr-TR writes d.MM.yyyy.
            CultureInfo turkce = new CultureInfo("tr-TR");
            turkce.DateTimeFormat.ShortDatePattern = "dd.MM.yyyy";
            // Setting DefaultThreadCurrentCulture as well makes threads that have not set their
            // own culture, such as the pool threads that run the completion handlers, use the same
            // pattern.
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = turkce;
            // HavuzAdresi must be present in the app settings; the same address goes to every
            // transfer as epPolice.
            EndpointAddress havuz = new EndpointAddress(ConfigurationManager.AppSettings["HavuzAdresi"]);

            switch (args[0])
            {
                case "gnc":
                    tGnc gnc = new tGnc() { epPolice = havuz, perKullanici = "acente", perSifre = "sifre", SirketAdi = "GNC", acenteKodu = "1001", dosyaYolu = args[1] };
                    List<PoliceSurrogate> gncListesi = gnc.TransferAl();
                    Bekle(() => gnc.IsKaydedilen, gnc.IsTransfer);
                    Yaz(gnc.IsOkunan, gnc.IsTransfer, gnc.IsKayitli, gnc.IsHatali, gnc.IsKaydedilen, gncListesi);
                    return 0;
                case "hepiyi":
                    tHepiyi hepiyi = new tHepiyi() { epPolice = havuz, perKullanici = "acente", perSifre = "sifre", SirketAdi = "HEPIYI", acentekodu = "1001" };
                    // The JSON must be loaded with jsonOku before TransferAl, because this
                    // transfer is given text rather than a file path.
                    hepiyi.jsonOku(File.ReadAllText(args[1]));
                    List<PoliceSurrogate> hepiyiListesi = hepiyi.TransferAl();
                    Bekle(() => hepiyi.IsKaydedilen, hepiyi.IsTransfer);
                    Yaz(hepiyi.IsOkunan, hepiyi.IsTransfer, hepiyi.IsKayitli, hepiyi.IsHatali, hepiyi.IsKaydedilen, hepiyiListesi);
                    if (hepiyi.hatalog != string.Empty) Console.WriteLine("Hata: " + hepiyi.hatalog);
                    return 0;
                case "arex":
                    // Only this transfer turns on isProxy, taking the proxy address from its own
                    // app setting.
                    tArex arex = new tArex() { epPolice = havuz, perKullanici = "acente", perSifre = "sifre", SirketAdi = "AEGON", acentekodu = "1001", isProxy = true, proxy = ConfigurationManager.AppSettings["AegonProxy"], dosyaYolu = args[1] };
                    List<PoliceSurrogate> arexListesi = arex.transferAl();
                    Bekle(() => arex.IsKaydedilen, arex.IsTransfer);
                    Yaz(arex.IsOkunan, arex.IsTransfer, arex.IsKayitli, arex.IsHatali, arex.IsKaydedilen, arexListesi);
                    return 0;
                default:
                    Console.WriteLine("Bilinmeyen komut: " + args[0]);
                    return 1;
            }
        }

        /// <summary>
        /// The pool answers asynchronously: waits at most five seconds for the saved count to reach
        /// the transferred count.
        /// </summary>
        static void Bekle(Func<int> kaydedilen, int transfer)
        {
            // The bound is 50 checks 100 ms apart. The loop ends as soon as the saved count
            // reaches the transferred count, and it never runs when nothing was transferred (0 < 0
            // is false). The lambda re-reads the counter on each check because the completion
            // handler raises it on another thread.
            for (int i = 0; i < 50 && kaydedilen() < transfer; i++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Prints the five counters on one line, then one line per policy with dates in the short
        /// pattern set in Main, then that policy's instalments indented under it.
        /// </summary>
        static void Yaz(int okunan, int transfer, int kayitli, int hatali, int kaydedilen, List<PoliceSurrogate> policeler)
        {
            Console.WriteLine("Okunan: {0}, Transfer: {1}, Kayıtlı: {2}, Hatalı: {3}, Kaydedilen: {4}", okunan, transfer, kayitli, hatali, kaydedilen);
            foreach (PoliceSurrogate p in policeler)
            {
                Console.WriteLine("Poliçe {0} zeyil {1} yenileme {2}: {3} | tanzim {4:d}, {5:d} - {6:d} | net {7} brüt {8} komisyon {9} {10} (kur {11}) | TL net {12} brüt {13}",
                    p.PoliceNo, p.ZeyilNo, p.YenilemeNo, p.SigortaliUnvan, p.TanzimTarihi, p.BaslangicTarihi, p.BitisTarihi,
                    p.NetPrim, p.BrutPrim, p.Komisyon, p.DovizTipi, p.Kur, p.NetPrimTL, p.BrutPrimTL);
                // Taksit can be null on a returned policy, so instalments are printed only when
                // the list is present.
                if (p.Taksit != null)
                {
                    foreach (TaksitlerSurregate t in p.Taksit)
                    {
                        Console.WriteLine("    taksit {0}: {1:d} {2}", t.TaksitNo, t.Tarih, t.Tutar);
                    }
                }
            }
        }
    }
}
