/*
 * Holds the row type for one export line and the pool calls: Plaka normalises a plate,
 * PoliceleriKaydet sends transferListesi to the pool, and LogEkle writes one log entry. Each pool
 * call creates its own PoliceServiceClient on the BasicHttpBinding_IPoliceService configuration at
 * epPolice and passes perKullanici and perSifre. Both calls are asynchronous. IsKaydedilen and
 * barDurum therefore change in a completion handler after PoliceleriKaydet has already returned.
 * The entries LogEkle writes carry the counters as they stand when it is called.
 */
using System;
using System.Linq;

namespace TransferLibrary
{
    public partial class tHepiyi
    {
        /// <summary>
        /// One row of the export, each column as its text.
        /// </summary>
        public class Transfer
        {
            public string POLICE_NO { get; set; }
            public string ZEYIL_NO { get; set; }
            public string YENILEME_NO { get; set; }
            public string ZEYL_TIP_KODU { get; set; }
            public string ISLEM_TIPI_KODU { get; set; }
            public string URUN_NO { get; set; }
            public string URUN_ADI { get; set; }
            public string ONAY_TARIHI { get; set; }
            public string BASLANGIC_TARIHI { get; set; }
            public string BITIS_TARIHI { get; set; }
            public string NET_PRIM { get; set; }
            public string BRUT_PRIM { get; set; }
            public string KOMISYON { get; set; }
            public string GDV { get; set; }
            public string THGF { get; set; }
            public string YSV { get; set; }
            public string GF { get; set; }
            public string DOVIZ_CINSI { get; set; }
            public string DOVIZ_KURU { get; set; }
            public string PDvizKuru { get; set; }
            public string PSanalPOS { get; set; }
            public string PTaksitTarihi { get; set; }
            public string PTaksitTutari { get; set; }
            public string TC_KIMLIK_NUMARASI { get; set; }
            public string VERGI_KIMLIK_NUMARASI { get; set; }
            public string SIGORTALI_UNVANI { get; set; }
            public string PLAKA { get; set; }
            public string MARKA_KODU { get; set; }
            public string MARKA { get; set; }
            public string TIPI { get; set; }
            public string MOTOR_NO { get; set; }
            public string SASI_NO { get; set; }
            public string IMAL_YILI_MODEL { get; set; }
            public string KULLANIM_KODU { get; set; }
            public string TESCIL_BELGE_SERI_KOD { get; set; }
        }

        /// <summary>
        /// The plate trimmed and in upper case, with its spaces and dashes removed.
        /// </summary>
        string Plaka(string plaka)
        {
            // A null plate throws on Trim. For example, " 34 abc-123 " becomes "34ABC123".
            return plaka.Trim().ToUpper().Replace(" ", string.Empty).Replace("-", string.Empty);
        }

        /// <summary>
        /// Sends transferListesi to the pool in one asynchronous call; the policies the pool marks
        /// isTransfer are added to IsKaydedilen when it answers, and a failed call is logged.
        /// </summary>
        void PoliceleriKaydet()
        {
            // This entry is written before the request starts, using IsOkunan and IsTransfer as
            // they stand at that moment.
            LogEkle(IsOkunan + " içerisinden " + IsTransfer + " adet kayıt gönderiliyor.");

            ServicePolice.PoliceServiceClient wsClient = new ServicePolice.PoliceServiceClient("BasicHttpBinding_IPoliceService", this.epPolice);
            // The handler is attached before HavuzEkleSPAsync starts, so the completion cannot be
            // missed. It captures wsClient so that it can close that same client.
            wsClient.HavuzEkleSPCompleted += (sender, e) =>
            {
                try
                {
                    // When the call has failed, reading e.Result on a generated WCF completion
                    // argument throws. That sends a transport error or fault to the catch below,
                    // where the inner exception's message is logged.
                    int kaydedilen = e.Result.Count(x => x.isTransfer);
                    int hatali = e.Result.Count(x => x.isHata);
                    // Saved and failed counts are not both logged. A reply with 3 saved and 1
                    // failed policy logs only the saved count. A reply with neither writes no
                    // entry.
                    if (kaydedilen > 0)
                    {
                        IsKaydedilen += kaydedilen;
                        // The progress bar advances once per successful reply, not once per
                        // policy.
                        barDurum.Durum++;
                        LogEkle(IsOkunan + " içerisinden " + IsKaydedilen + " adet kayıt aktarılmıştır.");
                    }
                    else if (hatali > 0)
                    {
                        LogEkle(IsOkunan + " içerisinden " + hatali + " adet kayıt aktarılmamıştır.", "Transfer Kayıtları Gerçekleştirilirken " + hatali + " adet hata meydana gelmiştir.");
                    }
                    wsClient.Close();
                }
                catch (Exception ex)
                {
                    // The catch aborts rather than closes the client, because it runs when the
                    // call itself has failed.
                    wsClient.Abort();
                    // The count in this message is IsTransfer, the number sent, not a count taken
                    // from the reply.
                    LogEkle(IsTransfer + " adet kayıt havuza aktarılamadı.", (ex.InnerException ?? ex).Message);
                }
            };
            wsClient.HavuzEkleSPAsync(this.perKullanici, this.perSifre, transferListesi);
        }

        /// <summary>
        /// The call does not wait for the entry to be written. tanim defaults to empty, and a
        /// failed write only aborts its client and is not reported.
        /// </summary>
        void LogEkle(string aciklama, string tanim = "")
        {
            ServicePolice.PoliceLogSurregate lsg = new ServicePolice.PoliceLogSurregate()
            {
                TabloAdi = bl.bdi(-1666911159),
                FormAdi = this.SirketAdi,
                IslemTarihi = DateTime.Now,
                LogIslemTipiNo = ServicePolice.PoliceLogIslemTipi.Transfer,
                LogAciklama = aciklama,
                LogTanim = tanim,
                PerID = this.PerID,
            };
            ServicePolice.PoliceServiceClient wsClient = new ServicePolice.PoliceServiceClient("BasicHttpBinding_IPoliceService", this.epPolice);
            wsClient.PoliceLogEkleCompleted += (s, e) => { if (e.Error == null) wsClient.Close(); else wsClient.Abort(); };
            wsClient.PoliceLogEkleAsync(this.perKullanici, this.perSifre, lsg);
        }
    }
}
