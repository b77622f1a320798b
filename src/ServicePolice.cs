/*
 * Client side of the policy pool service: a WCF contract with two operations, a client that calls
 * either one directly through its channel or on a pool thread with a completion event, and the
 * data contracts sent over the wire. The asynchronous methods capture an AsyncOperation on the
 * caller's thread and take the channel under a static lock before queueing the call. The worker
 * makes the call under the same lock, keeps any exception and posts the completed event back
 * through the captured operation. Because the lock is static, calls from every client instance in
 * the process run one at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace TransferLibrary.ServicePolice
{
    /// <summary>
    /// Service reference to the agency's policy pool (PoliceService). The endpoint
    /// "BasicHttpBinding_IPoliceService" is configured by the calling program.
    /// </summary>
    [ServiceContract(ConfigurationName = "ServicePolice.IPoliceService")]
    public interface IPoliceService
    {
        /// <summary>
        /// Sends a batch of policies with the caller's user name and password and gets a list of
        /// policies back; callers read EskiZeyil on the returned items to count what was saved.
        /// </summary>
        [OperationContract]
        List<PoliceSurrogate> HavuzEkleSP(string perKullanici, string perSifre, List<PoliceSurrogate> policeler);

        /// <summary>
        /// Writes one log entry; it returns nothing, so the only outcome a caller can see is an
        /// error.
        /// </summary>
        [OperationContract]
        void PoliceLogEkle(string perKullanici, string perSifre, PoliceLogSurregate log);
    }

    /// <summary>
    /// Carries HavuzEkleSP's answer or its error to the completion handler; the cancelled flag
    /// given to the base is always false.
    /// </summary>
    public class HavuzEkleSPCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly List<PoliceSurrogate> sonuc;

        public HavuzEkleSPCompletedEventArgs(List<PoliceSurrogate> sonuc, Exception hata, object userState)
            : base(hata, false, userState)
        {
            this.sonuc = sonuc;
        }

        /// <summary>
        /// Throws the call's error when the call faulted.
        /// </summary>
        public List<PoliceSurrogate> Result
        {
            get
            {
                // The base throws a TargetInvocationException whose inner exception is the stored
                // error, which is why handlers look at InnerException for the real message.
                RaiseExceptionIfNecessary();
                return sonuc;
            }
        }
    }

    /// <summary>
    /// Wraps the channel from ClientBase; in tArex each instance serves one call and is then closed
    /// or aborted by its handler.
    /// </summary>
    public class PoliceServiceClient : ClientBase<IPoliceService>, IPoliceService
    {
        public event EventHandler<HavuzEkleSPCompletedEventArgs> HavuzEkleSPCompleted;
        public event EventHandler<AsyncCompletedEventArgs> PoliceLogEkleCompleted;
        /// <summary>
        /// Static, so it is shared by all client instances: channel creation and every asynchronous
        /// call in the process are serialised on it.
        /// </summary>
        static readonly object kilit = new object();

        public PoliceServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Direct call through the channel that blocks the caller and does not take the lock.
        /// </summary>
        public List<PoliceSurrogate> HavuzEkleSP(string perKullanici, string perSifre, List<PoliceSurrogate> policeler)
        {
            return Channel.HavuzEkleSP(perKullanici, perSifre, policeler);
        }

        public void PoliceLogEkle(string perKullanici, string perSifre, PoliceLogSurregate log)
        {
            Channel.PoliceLogEkle(perKullanici, perSifre, log);
        }

        /// <summary>
        /// Calls HavuzEkleSP on a worker thread and raises HavuzEkleSPCompleted with its answer or
        /// its error. Making a channel and calling through it read the configuration, which Mono
        /// does unsafely from two threads at once, so both are done under one lock.
        /// </summary>
        public void HavuzEkleSPAsync(string perKullanici, string perSifre, List<PoliceSurrogate> policeler)
        {
            // Created on the calling thread so it captures that thread's synchronization context;
            // the completed event is posted there later, or to a pool thread when there is none,
            // as in a console program.
            AsyncOperation islem = AsyncOperationManager.CreateOperation(null);
            IPoliceService kanal;
            // The channel is fetched on the calling thread, so it exists before the worker runs;
            // the worker uses this local and never reads Channel itself.
            lock (kilit) kanal = Channel;
            ThreadPool.QueueUserWorkItem(durum =>
            {
                List<PoliceSurrogate> sonuc = null;
                Exception hata = null;
                try
                {
                    // The lock is held for the whole call, so a slow pool call delays every other
                    // call and channel creation in the process until it returns.
                    lock (kilit) sonuc = kanal.HavuzEkleSP(perKullanici, perSifre, policeler);
                }
                catch (Exception ex)
                {
                    // Any failure, a timeout or a fault, is kept rather than thrown, so the event
                    // still fires and the handler sees the failure through Result or Error.
                    hata = ex;
                }
                // The handler is read when the post runs, so one added after the call but before
                // completion is still invoked; with no handler the result is dropped.
                islem.PostOperationCompleted(d => HavuzEkleSPCompleted?.Invoke(this, new HavuzEkleSPCompletedEventArgs(sonuc, hata, null)), null);
            });
        }

        /// <summary>
        /// Writes the log entry on a worker thread, under the lock that HavuzEkleSPAsync takes, and
        /// raises PoliceLogEkleCompleted with its error, if any.
        /// </summary>
        public void PoliceLogEkleAsync(string perKullanici, string perSifre, PoliceLogSurregate log)
        {
            // Same pattern as HavuzEkleSPAsync, with no result to carry.
            AsyncOperation islem = AsyncOperationManager.CreateOperation(null);
            IPoliceService kanal;
            lock (kilit) kanal = Channel;
            ThreadPool.QueueUserWorkItem(durum =>
            {
                Exception hata = null;
                try
                {
                    lock (kilit) kanal.PoliceLogEkle(perKullanici, perSifre, log);
                }
                catch (Exception ex)
                {
                    hata = ex;
                }
                // Uses plain AsyncCompletedEventArgs, whose Error is null on success; tArex's
                // LogEkle closes the client in that case and aborts it otherwise.
                islem.PostOperationCompleted(d => PoliceLogEkleCompleted?.Invoke(this, new AsyncCompletedEventArgs(hata, false, null)), null);
            });
        }
    }

    /// <summary>
    /// Flat policy record sent to the pool and returned by it. Amounts come in pairs, one in the
    /// policy's currency and one in TL, with Kur as the rate between them. Taksit holds the
    /// instalments and may be null on returned items.
    /// </summary>
    [DataContract]
    public class PoliceSurrogate
    {
        [DataMember] public string PoliceNo { get; set; }
        [DataMember] public string ZeyilNo { get; set; }
        [DataMember] public string YenilemeNo { get; set; }
        [DataMember] public string ZeyilKodu { get; set; }
        [DataMember] public string ZeyilKod { get; set; }
        /// <summary>
        /// EskiZeyil is read on the pool's answer, where items with a value above zero are counted
        /// as saved.
        /// </summary>
        [DataMember] public int EskiZeyil { get; set; }
        [DataMember] public string SirketAdi { get; set; }
        [DataMember] public string SirketKodu { get; set; }
        [DataMember] public int SirketID { get; set; }
        [DataMember] public string AcenteNo { get; set; }
        [DataMember] public string UrunKodu { get; set; }
        [DataMember] public string UrunAdi { get; set; }
        [DataMember] public string Brans { get; set; }
        [DataMember] public int BransNo { get; set; }
        [DataMember] public DateTime KayitTarihi { get; set; }
        [DataMember] public DateTime TanzimTarihi { get; set; }
        [DataMember] public DateTime BaslangicTarihi { get; set; }
        [DataMember] public DateTime BitisTarihi { get; set; }
        [DataMember] public int Ay { get; set; }
        [DataMember] public int Yil { get; set; }
        [DataMember] public string SigortaEttirenUnvan { get; set; }
        [DataMember] public string SigortaEttirenAdi { get; set; }
        [DataMember] public string SigortaEttirenSoyadi { get; set; }
        [DataMember] public string SigortaEttirenTCVergi { get; set; }
        [DataMember] public int SEKimlikTipi { get; set; }
        [DataMember] public bool SigortaEttirenisTC { get; set; }
        [DataMember] public string SigortaEttirenAdresi { get; set; }
        [DataMember] public string SigortaEttirenIlAdi { get; set; }
        [DataMember] public string SigortaEttirenIlceAdi { get; set; }
        [DataMember] public string SigortaliUnvan { get; set; }
        [DataMember] public string SigortaliAdi { get; set; }
        [DataMember] public string SigortaliSoyadi { get; set; }
        [DataMember] public string TCVergiNo { get; set; }
        [DataMember] public int SKimlikTipi { get; set; }
        [DataMember] public bool isTC { get; set; }
        [DataMember] public string SigortaliAdres { get; set; }
        [DataMember] public string SigortaliIlAdi { get; set; }
        [DataMember] public string SigortaliIlceAdi { get; set; }
        [DataMember] public decimal NetPrim { get; set; }
        [DataMember] public decimal NetPrimTL { get; set; }
        [DataMember] public decimal BrutPrim { get; set; }
        [DataMember] public decimal BrutPrimTL { get; set; }
        [DataMember] public decimal Komisyon { get; set; }
        [DataMember] public decimal KomisyonTL { get; set; }
        [DataMember] public decimal DKomisyon { get; set; }
        [DataMember] public decimal GiderVergisi { get; set; }
        [DataMember] public decimal GiderVergisiTL { get; set; }
        [DataMember] public decimal TrafikGelistirmeFonu { get; set; }
        [DataMember] public decimal TrafikGelistirmeFonuTL { get; set; }
        [DataMember] public decimal YSV { get; set; }
        [DataMember] public decimal YSVTL { get; set; }
        [DataMember] public decimal GuvenceHesapPayi { get; set; }
        [DataMember] public decimal GuvenceHesapPayiTL { get; set; }
        [DataMember] public string DovizTipi { get; set; }
        [DataMember] public float Kur { get; set; }
        [DataMember] public bool SanalPos { get; set; }
        [DataMember] public bool isAktif { get; set; }
        [DataMember] public bool isPolice { get; set; }
        [DataMember] public bool DisAcente { get; set; }
        [DataMember] public bool isTransfer { get; set; }
        [DataMember] public bool isHata { get; set; }
        [DataMember] public string Plaka { get; set; }
        [DataMember] public string AracKodu { get; set; }
        [DataMember] public string AracMarkasi { get; set; }
        [DataMember] public string AracMarkaTipi { get; set; }
        [DataMember] public string AracModelYili { get; set; }
        [DataMember] public string AracMotorNo { get; set; }
        [DataMember] public string AracSasiNo { get; set; }
        [DataMember] public string AracKullanimTarzi { get; set; }
        [DataMember] public string AracTrafikCikis { get; set; }
        [DataMember] public string AracYolcuSayisi { get; set; }
        [DataMember] public string TipKodu { get; set; }
        [DataMember] public string TrafikTescilTarihi { get; set; }
        [DataMember] public string tescilKod { get; set; }
        [DataMember] public string tescilNo { get; set; }
        [DataMember] public string OncekiAcenteKodu { get; set; }
        [DataMember] public string OncekiPoliceNo { get; set; }
        [DataMember] public string OncekiYenilemeNo { get; set; }
        [DataMember] public AracSurregate Arac { get; set; }
        [DataMember] public List<TaksitlerSurregate> Taksit { get; set; }
    }

    /// <summary>
    /// One instalment: TaksitNo counts from 1 within its policy, Tarih is the due date and Tutar
    /// the amount; tArex builds it with both paid amounts at zero.
    /// </summary>
    [DataContract]
    public class TaksitlerSurregate
    {
        [DataMember] public int TaksitNo { get; set; }
        [DataMember] public DateTime Tarih { get; set; }
        [DataMember] public decimal Tutar { get; set; }
        [DataMember] public decimal OdenenTutar { get; set; }
        [DataMember] public decimal AlinanTutar { get; set; }
        [DataMember] public bool SanalPos { get; set; }
        [DataMember] public bool isPolice { get; set; }
        [DataMember] public bool isSirket { get; set; }
    }

    [DataContract]
    public class AracSurregate
    {
        [DataMember] public string Plaka { get; set; }
        [DataMember] public string Marka { get; set; }
        [DataMember] public string MarkaTip { get; set; }
        [DataMember] public string ModelYili { get; set; }
    }

    [DataContract]
    public class HavuzKontrol
    {
        [DataMember] public string PoliceNo { get; set; }
        [DataMember] public string ZeyilNo { get; set; }
        [DataMember] public string YenilemeNo { get; set; }
        [DataMember] public string HavuzPoliceNo { get; set; }
        [DataMember] public string HavuzZeyilNo { get; set; }
        [DataMember] public int HavuzAcenteNo { get; set; }
        [DataMember] public int HavuzTaksitNo { get; set; }
        [DataMember] public string HavuzBransNo { get; set; }
    }

    /// <summary>
    /// Transfer is the only operation type a log entry can carry; EnumMember is needed for the
    /// value to serialise.
    /// </summary>
    [DataContract]
    public enum PoliceLogIslemTipi
    {
        [EnumMember] Transfer
    }

    /// <summary>
    /// One log row: TabloAdi and FormAdi say where it came from, LogAciklama holds the summary and
    /// LogTanim the detail, which may be empty.
    /// </summary>
    [DataContract]
    public class PoliceLogSurregate
    {
        [DataMember] public string TabloAdi { get; set; }
        [DataMember] public string FormAdi { get; set; }
        [DataMember] public DateTime IslemTarihi { get; set; }
        [DataMember] public PoliceLogIslemTipi LogIslemTipiNo { get; set; }
        [DataMember] public string LogAciklama { get; set; }
        [DataMember] public string LogTanim { get; set; }
        [DataMember] public int PerID { get; set; }
    }

    /// <summary>
    /// These contracts have no data members, so an instance serialises as an empty element.
    /// </summary>
    [DataContract]
    public class PoliceEklerSurregate
    {
    }

    [DataContract]
    public class HasarSurregate
    {
    }

    [DataContract]
    public class TahsilatHavuzuSurregate
    {
    }
}
