/*
 * Tests tArex.transferAl end to end. A shared local server built from aegon.xml answers the
 * insurer's detail requests through tArex's proxy setting. The Ortak base supplies the pool
 * address and the table and waiting helpers. Each test builds its policy list with Liste and then
 * checks the counters, the policies returned, and what reached the pool or its log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using TransferLibrary.ServicePolice;
using Xunit;

namespace TransferLibrary.Tests
{
    public class ArexTestleri : Ortak
    {
        // The insurer's service replacement, serving the policies in aegon.xml.
        static readonly Lazy<PoliceInformation.Servis> servis = new Lazy<PoliceInformation.Servis>(() =>
        {
            // Port 0 lets the system choose a free port, which Adres reads back. Lazy builds and
            // starts the server once, on first use, and every test shares it.
            PoliceInformation.Servis yeni = new PoliceInformation.Servis(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "aegon.xml"), 0);
            yeni.Baslat();
            return yeni;
        });

        tArex Arex(string dosya, params HavuzKontrol[] kontrol)
        {
            // Each call gives a fresh tArex, so its counters start at zero. The HavuzKontrol
            // entries passed in become its kontrol list.
            return new tArex() { epPolice = HavuzAdresi, perKullanici = "acente", perSifre = "sifre", SirketAdi = "AEGON", acentekodu = "1001", isProxy = true, proxy = servis.Value.Adres, dosyaYolu = dosya, kontrol = kontrol.ToList() };
        }

        static string Liste(params double[] policeler)
        {
            // The header row comes first, then one row per number, as doubles. The endorsement is
            // 1 for 7000002 and 0 for every other number, so Liste(7000001, 7000002) gives the
            // rows (7000001, 0) and (7000002, 1).
            return Tablo(new[] { new object[] { "POLİÇE NO", "ZEYİL NO" } }.Concat(policeler.Select(p => new object[] { p, p == 7000002 ? 1d : 0d })).ToArray());
        }

        [Fact]
        public void transferAl_listedeki_policeleri_havuza_gonderir()
        {
            tArex arex = Arex(Liste(7000001, 7000002));

            List<PoliceSurrogate> liste = arex.transferAl();

            Assert.Equal(2, arex.IsOkunan);
            Assert.Equal(new[] { "7000001/0", "7000002/1" }, liste.Select(p => p.PoliceNo + "/" + p.ZeyilNo));
            // IsKaydedilen is waited for rather than read at once, because it is expected to reach
            // 2 only some time after transferAl returns.
            Bekle(() => arex.IsKaydedilen == 2);
            Assert.Equal(2, arex.IsKaydedilen);
            // Only the endorsement-1 policy is checked for a positive EskiZeyil among the policies
            // the pool received.
            Assert.Contains(Havuz.policeler, p => p.PoliceNo == "7000002" && p.ZeyilNo == "1" && p.EskiZeyil > 0);
        }

        /// <summary>
        /// A pool that refuses every insert with a fault and keeps the log entries.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        class HataVerenHavuz : IPoliceService
        {
            /// <summary>
            /// Adds are locked because log calls may arrive on different threads.
            /// </summary>
            public readonly List<PoliceLogSurregate> loglar = new List<PoliceLogSurregate>();

            public List<PoliceSurrogate> HavuzEkleSP(string perKullanici, string perSifre, List<PoliceSurrogate> policeler)
            {
                // Every insert fails, so the client gets a fault instead of a result list.
                throw new FaultException("Havuz kayıt yapamadı");
            }

            public void PoliceLogEkle(string perKullanici, string perSifre, PoliceLogSurregate log)
            {
                lock (loglar) loglar.Add(log);
            }
        }

        [Fact]
        public void HavuzaGonder_havuz_hatasini_loga_yazar()
        {
            HataVerenHavuz hataVeren = new HataVerenHavuz();
            string adres = BosAdres();
            // Passing an instance to ServiceHost is why the class is marked
            // InstanceContextMode.Single, which WCF requires for a hosted instance.
            ServiceHost host = new ServiceHost(hataVeren, new Uri(adres));
            host.AddServiceEndpoint(typeof(IPoliceService), new BasicHttpBinding(), string.Empty);
            host.Open();
            tArex arex = Arex(Liste(7000001));
            // Only the pool address moves to the failing host. Policy details still come from the
            // shared server through the proxy.
            arex.epPolice = new EndpointAddress(adres);

            // transferAl still returns the one policy it read, even though the pool rejects it.
            Assert.Single(arex.transferAl());

            // The test waits for two entries before closing the host, so the failure entry written
            // after the fault has time to arrive.
            Bekle(() => hataVeren.loglar.Count == 2);
            host.Close();
            // The failure entry must name the one policy sent, and its LogTanim must carry some
            // text taken from the fault.
            Assert.Contains(hataVeren.loglar, l => l.LogAciklama == "1 adet kayıt havuza aktarılamadı." && l.LogTanim != string.Empty);
            Assert.Equal(0, arex.IsKaydedilen);
        }

        [Fact]
        public void PoliceIsle_kayitli_ve_kosullu_suzgec()
        {
            HavuzKontrol kayitli = new HavuzKontrol() { PoliceNo = "7000011", ZeyilNo = "0" };

            // 7000011 with endorsement 0 matches the kontrol entry, so it is counted as registered
            // and not sent.
            tArex yeniler = Arex(Liste(7000011), kayitli);
            Assert.Empty(yeniler.transferAl());
            Assert.Equal(1, yeniler.IsKayitli);
            Assert.Equal(0, yeniler.IsTransfer);

            // A fresh tArex is needed because the first one's counters already hold the previous
            // run.
            tArex kosullu = Arex(Liste(7000011), kayitli);
            // With isKosullu set, the match no longer holds the policy back: it is sent and
            // IsKayitli stays 0.
            kosullu.isKosullu = true;
            Assert.Equal("7000011", Assert.Single(kosullu.transferAl()).PoliceNo);
            Assert.Equal(0, kosullu.IsKayitli);
        }

        [Fact]
        public void PoliceIsle_taksitler_TL_tutarlar_ve_bilinmeyen_police()
        {
            // 7999999 is not in aegon.xml, so the server answers 404 for it. That row counts in
            // IsHatali and the other two are sent.
            tArex arex = Arex(Liste(7000021, 7999999, 7000022));

            List<PoliceSurrogate> liste = arex.transferAl();

            Assert.Equal(1, arex.IsHatali);
            Assert.Equal(2, arex.IsTransfer);
            // The results keep the list order with the unknown policy dropped, so liste[0] is
            // 7000021 and liste[1] is 7000022.
            PoliceSurrogate doviz = liste[0], tl = liste[1];
            // At a rate of 30, each TL amount is the foreign amount times 30: 100 gives 3000, 120
            // gives 3600 and 10 gives 300.
            Assert.Equal(new[] { 100m, 3000m, 120m, 3600m, 10m, 300m }, new[] { doviz.NetPrim, doviz.NetPrimTL, doviz.BrutPrim, doviz.BrutPrimTL, doviz.Komisyon, doviz.KomisyonTL });
            Assert.Equal(30f, doviz.Kur);
            Assert.Equal(19, doviz.BransNo);
            // Instalments are numbered in order and taken in TL unless the rate is 1.
            Assert.Equal(new[] { 1, 2 }, doviz.Taksit.Select(t => t.TaksitNo));
            // The two instalments of 1800 add up to the BrutPrimTL of 3600.
            Assert.Equal(new[] { 1800m, 1800m }, doviz.Taksit.Select(t => t.Tutar));
            Assert.Equal(new DateTime(2024, 4, 6), doviz.Taksit[1].Tarih);
            // 7000022 has a single instalment of 50.
            Assert.Equal(50m, Assert.Single(tl.Taksit).Tutar);
            Assert.Equal(16, tl.BransNo);
        }
    }
}
