/*
 * Tests tGnc.TransferAl on tables built with Ortak's Tablo: one row per policy under named
 * headers, with the pool at HavuzAdresi. The first test sends one policy and passes over a totals
 * row. The second covers header matching, registered policies, skipped rows, name splitting,
 * amounts given as text, dates, and the instalment made from the gross premium.
 */
using System.Collections.Generic;
using System.Linq;
using TransferLibrary.ServicePolice;
using Xunit;

namespace TransferLibrary.Tests
{
    public class GncTestleri : Ortak
    {
        /// <summary>
        /// The first test's rows follow these sixteen headers in this order.
        /// </summary>
        static readonly object[] basliklar = { "POLICE NO", "TANZIM TARİHİ", "ZEYİL NO", "BAŞLANGIÇ TARİHİ", "BİTİŞ TARİHİ", "TAKSİT NO", "ÜRÜN ADI", "TC KİMLİK NO", "SİGORTA ETTİREN ÜNVAN", "PLAKA", "ARAÇ MARKASI", "ARAÇ MARKA TİPİ", "ARAÇ MODEL YILI", "NET PRİM", "BRÜT PRİM", "KOMİSYON" };

        tGnc Gnc(string dosya, params HavuzKontrol[] kontrol)
        {
            // Each call gives a fresh tGnc. The HavuzKontrol entries become KontrolList, the pool
            // check that marks a policy as registered.
            return new tGnc() { epPolice = HavuzAdresi, perKullanici = "acente", perSifre = "sifre", SirketAdi = "GNC", acenteKodu = "1001", dosyaYolu = dosya, KontrolList = kontrol.ToList() };
        }

        [Fact]
        public void TransferAl_yeni_policeyi_havuza_gonderir()
        {
            // Numbers are doubles and dates are dd.MM.yyyy text. The second row holds only
            // "TOPLAM" under ARAÇ MODEL YILI plus the totals.
            tGnc gnc = Gnc(Tablo(basliklar,
                new object[] { 5000001d, "05.03.2024", 0d, "06.03.2024", "06.03.2025", 1d, "KONUT DASK", "12345678901", "AHMET CAN YILMAZ", null, null, null, null, 250.5, 300d, 37.58 },
                new object[] { null, null, null, null, null, null, null, null, null, null, null, null, "TOPLAM", 250.5, 300d, 37.58 }));

            List<PoliceSurrogate> liste = gnc.TransferAl();

            // IsOkunan counts the totals row too, while IsTransfer counts only the real policy.
            Assert.Equal(2, gnc.IsOkunan);
            Assert.Equal(1, gnc.IsTransfer);
            PoliceSurrogate police = Assert.Single(liste);
            Assert.Equal("5000001", police.PoliceNo);
            Assert.Equal(300m, police.BrutPrim);
            Bekle(() => gnc.IsKaydedilen == 1);
            Assert.Equal(1, gnc.IsKaydedilen);
            // For product KONUT DASK, the pool is expected to receive SirketKodu DASK and BransNo
            // 16.
            Assert.Contains(Havuz.policeler, p => p.PoliceNo == "5000001" && p.SirketKodu == "DASK" && p.BransNo == 16);
        }

        [Fact]
        public void TransferAl_basliklari_kayitlilari_adlari_ve_taksiti_isler()
        {
            // Headers in another order, one with spaces around it and one unknown; columns 2 and 5
            // stay the endorsement and instalment numbers that the pool check reads.
            string dosya = Tablo(
                new object[] { "POLICE NO", "BRÜT PRİM", "ZEYİL NO", "SİGORTA ETTİREN ÜNVAN", "TANZIM TARİHİ", "TAKSİT NO", "BİTİŞ TARİHİ", "BAŞLANGIÇ TARİHİ", "ÜRÜN ADI", " TC KİMLİK NO ", "NET PRİM", "KOMİSYON", "PLAKA", "ARAÇ MARKASI", "ARAÇ MARKA TİPİ", "ARAÇ MODEL YILI", "ŞUBE" },
                new object[] { "5000011", "480,75 TL", "0", "AYŞE NUR DEMİR", "07.03.2024 00:00:00", 1d, "08.03.2025", "08.03.2024", "KONUT DASK", "1234567890", "410,00 TL", "61,50 TL", "34ABC123", "FIAT", "EGEA", "2020", "MERKEZ" },
                new object[] { "5000012", "100", "0", "ALİ VELİ", "07.03.2024", 1d, "08.03.2025", "08.03.2024", "KONUT DASK", "12345678901", "90", "10", "", "", "", "", "" },
                new object[] { "5000013", "100", "0", "TEKKELİME", "07.03.2024", 1d, "08.03.2025", "08.03.2024", "KONUT DASK", "12345678901", "90", "10", "", "", "", "", "" },
                new object[] { null, "100", "0", "MEHMET KAYA", "07.03.2024", 1d, "08.03.2025", "08.03.2024", "KONUT DASK", "12345678901", "90", "10", "", "", "", "", "" });
            // This entry matches 5000012 on policy, endorsement 0, agency 1001 (the acenteKodu Gnc
            // sets), instalment 1 and branch DASK, so that row counts as registered.
            tGnc gnc = Gnc(dosya, new HavuzKontrol() { HavuzPoliceNo = "5000012", HavuzZeyilNo = "0", HavuzAcenteNo = 1001, HavuzTaksitNo = 1, HavuzBransNo = "DASK" });

            List<PoliceSurrogate> liste = gnc.TransferAl();

            // The row without a policy number is skipped: neither new nor registered.
            Assert.Equal(4, gnc.IsOkunan);
            Assert.Equal(2, gnc.IsTransfer);
            Assert.Equal(1, gnc.IsKayitli);
            Assert.Equal(new[] { "5000011", "5000013" }, liste.Select(p => p.PoliceNo));
            // A one-word title is all first name.
            Assert.Equal(new[] { "TEKKELİME", "" }, new[] { liste[1].SigortaEttirenAdi, liste[1].SigortaEttirenSoyadi });
            PoliceSurrogate police = liste[0];
            // "07.03.2024 00:00:00" is read as 7 March 2024 even though it carries a time part.
            Assert.Equal(new System.DateTime(2024, 3, 7), police.TanzimTarihi);
            Assert.Equal(new System.DateTime(2025, 3, 8), police.BitisTarihi);
            // Amounts written as "410,00 TL" and "61,50 TL" are read with a decimal comma and
            // without the TL suffix, giving 410 and 61.5.
            Assert.Equal(410m, police.NetPrim);
            Assert.Equal(61.5m, police.KomisyonTL);
            // The last word of the title is the surname and the words before it are the first
            // names.
            Assert.Equal("AYŞE NUR", police.SigortaEttirenAdi);
            Assert.Equal("DEMİR", police.SigortaliSoyadi);
            // "1234567890" has ten digits and is expected to give the tax-number identity type.
            // The other rows carry eleven digits.
            Assert.Equal((int)TrmCap.Funcs.KimlikTipi.VergiNo, police.SEKimlikTipi);
            Assert.Equal("EGEA", police.Arac.MarkaTip);
            TaksitlerSurregate taksit = Assert.Single(police.Taksit);
            // The single instalment takes the gross premium of 480.75 and its date is
            // BaslangicTarihi, 8 March 2024.
            Assert.Equal(480.75m, taksit.Tutar);
            Assert.Equal(police.BaslangicTarihi, taksit.Tarih);
        }
    }
}
