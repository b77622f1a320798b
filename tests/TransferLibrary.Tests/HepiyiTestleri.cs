/*
 * Tests that tHepiyi.jsonOku reads a JSON array mixing record rows and instalment-only rows, and
 * that TransferAl turns the records into PoliceSurrogate objects and sends new ones to the pool
 * that Ortak hosts. Kayit and Taksit build the rows as raw strings. Hepiyi builds an instance
 * aimed at that pool, with a chosen list of HavuzKontrol entries. After jsonOku or TransferAl, the
 * counters IsOkunan, IsTransfer, IsKayitli, IsHatali and IsKaydedilen show how each row was
 * classified.
 */
using System.Collections.Generic;
using System.Linq;
using TransferLibrary.ServicePolice;
using Xunit;

namespace TransferLibrary.Tests
{
    public class HepiyiTestleri : Ortak
    {
        /// <summary>
        /// Builds one record row with dd/MM/yyyy dates and comma decimals. The ek text is appended
        /// raw before the closing brace, so it must start with a comma. A key it repeats, such as
        /// ONAY_TARIHI or ZEYIL_NO, then appears twice, and the tests expect the later value to
        /// take effect.
        /// </summary>
        static string Kayit(string policeNo, string brutPrim = "1050,00", string ek = "")
        {
            return "{\"POLICE_NO\":\"" + policeNo + "\",\"ZEYIL_NO\":\"0\",\"YENILEME_NO\":\"0\",\"ZEYL_TIP_KODU\":\"\",\"ISLEM_TIPI_KODU\":\"16\",\"URUN_NO\":\"209\",\"URUN_ADI\":\"KONUT\"," +
                "\"ONAY_TARIHI\":\"15/03/2024\",\"BASLANGIC_TARIHI\":\"16/03/2024\",\"BITIS_TARIHI\":\"16/03/2025\",\"NET_PRIM\":\"1000,00\",\"BRUT_PRIM\":\"" + brutPrim + "\",\"KOMISYON\":\"150,00\"," +
                "\"DOVIZ_CINSI\":\"TL \",\"TC_KIMLIK_NUMARASI\":\"12345678901\",\"SIGORTALI_UNVANI\":\"AYŞE NUR DEMİR\",\"PLAKA\":\" 34 abc-12\"" + ek + "}";
        }

        /// <summary>
        /// An instalment-only row: just a date and an amount, with no POLICE_NO.
        /// </summary>
        static string Taksit(string tarih, string tutar)
        {
            return "{\"PTaksitTarihi\":\"" + tarih + "\",\"PTaksitTutari\":\"" + tutar + "\"}";
        }

        /// <summary>
        /// The kontrol entries are the policy and endorsement pairs that the pool is expected to
        /// report as already held.
        /// </summary>
        tHepiyi Hepiyi(params ServicePolice.HavuzKontrol[] kontrol)
        {
            return new tHepiyi() { epPolice = HavuzAdresi, perKullanici = "acente", perSifre = "sifre", SirketAdi = "HEPIYI", acentekodu = "1001", kontrol = kontrol.ToList() };
        }

        [Fact]
        public void jsonOku_kayit_ve_taksit_satirini_sayar()
        {
            tHepiyi hepiyi = new tHepiyi();

            // Three rows: a valid record, one instalment row and a second record whose
            // ONAY_TARIHI, 31/02/2024, is not a real date.
            hepiyi.jsonOku("[" + Kayit("6000001") + "," + Taksit("16/04/2024", "525,00") + "," + Kayit("6000002", "1050,00", ",\"ONAY_TARIHI\":\"31/02/2024\"") + "]");

            // A row that can't be read, here for its date, counts as erroneous.
            Assert.Equal(3, hepiyi.IsOkunan);
            // All three rows count as read, but only the first record is transferred; the
            // instalment row is neither a record nor an error.
            Assert.Equal(1, hepiyi.IsTransfer);
            Assert.Equal(0, hepiyi.IsKayitli);
            Assert.Equal(1, hepiyi.IsHatali);
        }

        [Fact]
        public void jsonOku_ve_TransferAl_havuza_gonderir()
        {
            tHepiyi hepiyi = Hepiyi();

            hepiyi.jsonOku("[" + Kayit("6000011") + "]");
            PoliceSurrogate police = Assert.Single(hepiyi.TransferAl());

            Assert.Equal(1050m, police.BrutPrim);
            Assert.Equal(16, police.BransNo);
            // The send to the pool is awaited by polling, so the count is checked only after Bekle
            // returns.
            Bekle(() => hepiyi.IsKaydedilen == 1);
            Assert.Equal(1, hepiyi.IsKaydedilen);
            Assert.Contains(Havuz.policeler, p => p.PoliceNo == "6000011" && p.BrutPrimTL == 1050m);
        }

        [Fact]
        public void jsonOku_tekrar_eden_ve_havuzda_olan_kayitlar()
        {
            // Endorsement 0 of 6000022 is already in the pool, so that record should count as
            // IsKayitli and stay out of the returned list.
            tHepiyi hepiyi = Hepiyi(new HavuzKontrol() { PoliceNo = "6000022", ZeyilNo = "0" });

            hepiyi.jsonOku("[" + Kayit("6000021") + "," + Kayit("6000021") + "," + Kayit("6000022") + "," + Taksit("16/04/2024", "525,00") + "]");
            List<PoliceSurrogate> liste = hepiyi.TransferAl();

            // A repeated record row adds no second record.
            Assert.Equal(1, hepiyi.IsTransfer);
            Assert.Equal(1, hepiyi.IsKayitli);
            PoliceSurrogate police = Assert.Single(liste);
            Assert.Equal(1050m, police.BrutPrim);
            Assert.Single(police.Taksit);
            // The plate " 34 abc-12" is expected trimmed, upper-cased and stripped of its space
            // and hyphen.
            Assert.Equal("34ABC12", police.Plaka);
        }

        [Fact]
        public void jsonOku_taksitler_doviz_ve_iade()
        {
            tHepiyi hepiyi = Hepiyi();

            // The first instalment sits on each record row itself, and the following Taksit row
            // adds the second. 6000031 appears with ZEYIL_NO 0 and 1, so both are kept as separate
            // endorsements.
            hepiyi.jsonOku("[" +
                Kayit("6000031", "1050,00", ",\"PTaksitTarihi\":\"16/03/2024\",\"PTaksitTutari\":\"525,00\"") + "," + Taksit("16/04/2024", "525,00") + "," +
                Kayit("6000031", "300,00", ",\"ZEYIL_NO\":\"1\",\"PTaksitTarihi\":\"20/03/2024\",\"PTaksitTutari\":\"150,00\"") + "," + Taksit("20/04/2024", "150,00") + "," +
                Kayit("6000032", "105,00", ",\"DOVIZ_CINSI\":\"USD\",\"DOVIZ_KURU\":\"32.5\"") + "," +
                Kayit("6000033", "-500,00", ",\"PTaksitTarihi\":\"16/03/2024\",\"PTaksitTutari\":\"250,00\"") + "," + Taksit("16/04/2024", "250,00") + "]");
            List<PoliceSurrogate> liste = hepiyi.TransferAl();

            Assert.Equal(new[] { 1, 2 }, liste[0].Taksit.Select(t => t.TaksitNo));
            Assert.Equal(new System.DateTime(2024, 4, 16), liste[0].Taksit[1].Tarih);
            // An instalment row goes to the endorsement it follows.
            Assert.Equal(new System.DateTime(2024, 4, 20), liste[1].Taksit[1].Tarih);
            Assert.Equal(new[] { 150m, 150m }, liste[1].Taksit.Select(t => t.Tutar));
            // DOVIZ_KURU is written with a dot, unlike the comma-decimal premiums.
            Assert.Equal(32.5f, liste[2].Kur);
            // 105 × 32.5 = 3412.5, and NET_PRIM stays 1000,00 from Kayit, so 1000 × 32.5 = 32500.
            Assert.Equal(3412.5m, liste[2].BrutPrimTL);
            Assert.Equal(32500m, liste[2].NetPrimTL);
            // With a gross premium of -500, instalments given as 250 are expected as -250, and the
            // policy as inactive.
            Assert.Equal(new[] { -250m, -250m }, liste[3].Taksit.Select(t => t.Tutar));
            Assert.False(liste[3].isAktif);
        }
    }
}
