using System.Collections.Generic;

namespace TrmCap
{
    public static class Funcs
    {
        public enum KimlikTipi
        {
            TcKimlik = 0,
            VergiNo = 1
        }

        public enum Durum
        {
            SirketiGuncelliyor
        }
    }

    public static class Durum
    {
        /// <summary>
        /// The status text of a Funcs.Durum code; an unknown code gives an empty text.
        /// </summary>
        public static string Log(int kod)
        {
            switch ((Funcs.Durum)kod)
            {
                case Funcs.Durum.SirketiGuncelliyor:
                    return "Şirket bilgileri güncelleniyor.";
                default:
                    return string.Empty;
            }
        }
    }

    public static class DefaultTanimlar
    {
        public static KeyValuePair<string, string> DASK = new KeyValuePair<string, string>("DASK", "DASK");
    }

    /// <summary>
    /// Column index of each header that tGnc maps; an unmapped header stays at 0.
    /// </summary>
    public class PoliceBaslik
    {
        public int PoliceNo, TanzimTarihi, BaslangicTarihi, BitisTarihi, UrunAdi, TCKimlikNo, SigortaEttirenUnvan;
        public int Plaka, AracMarkasi, AracMarkaTipi, AracModelYili, NetPrim, BrutPrim, Komisyon;
    }
}
