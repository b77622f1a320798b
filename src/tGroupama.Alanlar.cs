/*
 * Holds the state that tGroupama's other partial parts share during a transfer: the counters, the
 * flags and the pool lists, which start as empty lists and an empty string rather than null.
 */
using System.Collections.Generic;

namespace TransferLibrary {
    public partial class tGroupama {
        public tbar.BarDurum barDurum = new tbar.BarDurum();
        public string Dosya = string.Empty;
        public List<ServicePolice.PoliceSurrogate> transferListesi = new List<ServicePolice.PoliceSurrogate>();
        public List<ServicePolice.HavuzKontrol> kontrol = new List<ServicePolice.HavuzKontrol>();
        public bool isKosullu;
        public bool SanalPos;
        public bool isDisAcente;
        public int SirketSifre;
        public int IsOkunan;
        public int IsTransfer;
        public int IsKayitli;
        public int IsHatali;
    }
}
