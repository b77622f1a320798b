/*
 * Gathers policy records for transfer, either from an Excel file at dosyaYolu or, when that path
 * is blank, from the string returned by policeListeAl. In that case an XML fragment is cut out of
 * the string, each record's PoliceNo, YenilemeNo, ZeyilNo and TaliNo are read, and each record is
 * fetched with policeTekListeAl and handed to PoliceIsle. Afterwards transferListesi goes to
 * HavuzaGonder if it has any entries, and is then returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TransferLibrary
{
    public partial class tArex
    {
        public tbar.BarDurum barDurum = new tbar.BarDurum();
        public System.ServiceModel.EndpointAddress epPolice;

        /// <summary>
        /// Returned by transferAl; HavuzaGonder runs only when it holds at least one entry.
        /// </summary>
        private List<ServicePolice.PoliceSurrogate> transferListesi = new List<ServicePolice.PoliceSurrogate>();
        public List<ServicePolice.HavuzKontrol> kontrol = new List<ServicePolice.HavuzKontrol>();

        public string log = string.Empty;
        public string Folder = string.Empty, Klasor = string.Empty;
        public string kullaniciAdi = string.Empty;
        public string sifre = string.Empty;
        public string perKullanici = string.Empty;
        public string perSifre = string.Empty;
        public string acentekodu = string.Empty;
        public bool isProxy = true;
        public string proxy = string.Empty;
        public string tcNo = string.Empty;

        public int IsDogaOkunan = 0;

        public string hatalog = string.Empty;

        public bool dur = false, SanalPos = false;
        public int IsOkunan = 0, IsTransfer = 0, IsKaydedilen = 0, IsKayitli = 0, IsHatali = 0, SirketSifre = 0, PerID = 0;
        public bool isFolder, isDelete;
        public bool isDisAcente;
        public int Limit = 0;
        public TimeSpan Fark;
        public int hatakodu = 0;

        public List<ServicePolice.PoliceSurrogate> police = new List<ServicePolice.PoliceSurrogate>();
        public List<ServicePolice.PoliceEklerSurregate> ekler = new List<ServicePolice.PoliceEklerSurregate>();
        public List<ServicePolice.HasarSurregate> hasar = new List<ServicePolice.HasarSurregate>();
        public List<ServicePolice.TahsilatHavuzuSurregate> tahsilat = new List<ServicePolice.TahsilatHavuzuSurregate>();
        public bool isKosullu;

        private ServicePolice.PoliceSurrogate aktifPolice = new ServicePolice.PoliceSurrogate();
        public string SirketAdi = string.Empty;

        /// <summary>
        /// The initializer starts an Excel interop Application whenever a tArex is constructed,
        /// even if transferAl later takes the non-Excel branch.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application excelUygulama =
            new Microsoft.Office.Interop.Excel.Application();

        private List<Police> policeListesi = new List<Police>();
        public string dosyaYolu = string.Empty;
        public string WSKullanici = string.Empty;
        public string WSSifre = string.Empty;
        public DateTime t1;
        public DateTime t2;

        public List<ServicePolice.PoliceSurrogate> transferAl()
        {
            // A null, empty or whitespace-only dosyaYolu selects the listing branch.
            if (!string.IsNullOrWhiteSpace(dosyaYolu))
            {
                excelOku(dosyaYolu);
            }
            else
            {
                var liste = policeListeAl();
                // Both search texts must occur in liste. A missing start gives -1, which the
                // second IndexOf rejects by throwing.
                var baslangic = liste.IndexOf(bl.bdi(-1666852568));
                // The second search starts at baslangic, and the slice end lies 17 characters past
                // where that match begins.
                var bitis = liste.IndexOf(bl.bdi(-1666852557), baslangic) + 17;
                // The query is deferred, and every matched element must have all four child
                // elements, otherwise Element returns null and reading Value throws.
                var kayitlar = System.Xml.Linq.XDocument.Parse(liste.Substring(baslangic, bitis - baslangic))
                    .Descendants(bl.bdi(-1666955909)).Select(eleman => new
                    {
                        PoliceNo = eleman.Element(bl.bdi(-1666852546)).Value,
                        YenilemeNo = eleman.Element(bl.bdi(-1666852535)).Value,
                        ZeyilNo = eleman.Element(bl.bdi(-1666852524)).Value,
                        TaliNo = eleman.Element(bl.bdi(-1666852513)).Value
                    });
                // Count runs the query once and foreach runs it again; IsOkunan is added to, not
                // reset.
                IsOkunan += kayitlar.Count();

                // Advanced once per listing, not once per record.
                barDurum.Durum++;
                foreach (var kayit in kayitlar)
                {
                    PoliceIsle(policeTekListeAl(kayit.PoliceNo, kayit.ZeyilNo, kayit.YenilemeNo, kayit.TaliNo));
                }
            }

            if (transferListesi.Count() > 0) HavuzaGonder();
            return transferListesi;
        }
    }
}
