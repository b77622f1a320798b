using System.Collections.Generic;
using System.Linq;

namespace TransferLibrary
{
    /// <summary>
    /// Proxy settings set by the calling program.
    /// </summary>
    public static class Degiskenler
    {
        public static bool isProxySifreKullan;
        public static string proxyKullaniciAdi = string.Empty;
        public static string proxySifre = string.Empty;
    }

    public static class Branslar
    {
        public class Brans
        {
            public string BransAdi { get; set; }
            public int BransNo { get; set; }
            public string SirketKodu { get; set; }
            public string UrunKodu { get; set; }
        }

        /// <summary>
        /// Holds only the branches the transfers state: DASK is branch 16 with product 209.
        /// </summary>
        public static List<Brans> branslar = new List<Brans>
        {
            new Brans { BransAdi = TrmCap.DefaultTanimlar.DASK.Value, BransNo = 16, SirketKodu = TrmCap.DefaultTanimlar.DASK.Key, UrunKodu = "209" }
        };
    }

    public static class ZeyilTipi
    {
        /// <summary>
        /// Endorsement types by insurer: company code, the insurer's code, the type and its
        /// active flag as text. The transfers state none, so it starts empty.
        /// </summary>
        public static List<string[]> zeyiller = new List<string[]>();

        /// <summary>
        /// Gives the endorsement type and its active flag as text; both are null when the code is
        /// not known for that company.
        /// </summary>
        public static string[] Zeyil(string kod, string sirketKodu)
        {
            string[] zeyil = zeyiller.FirstOrDefault(z => z[0] == sirketKodu && z[1] == kod);
            return zeyil == null ? new string[2] : new[] { zeyil[2], zeyil[3] };
        }
    }
}
