/*
 * Reads an Excel sheet of DASK policy rows, turns each new data row into a policy record and sends
 * the batch to a pool service over WCF. The caller sets the public fields first: file path, agent
 * code, credentials, endpoint and the list of records already in the pool. Then it calls
 * TransferAl. The header row is mapped to column positions, and each later row is either counted
 * as already registered or built into a record. If any records were built, HavuzaGonder starts an
 * asynchronous insert whose completion handler updates the counters, progress and log, and
 * TransferAl returns the built list without waiting for that reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using tbar;
using TransferLibrary.ServicePolice;
using ExcelDataReader;
using System.Data;
using TrmCap;

namespace TransferLibrary
{
    /// <summary>
    /// Each instance holds one transfer's settings and its running counters. The counters and the
    /// transfer list are never reset, so an instance is meant for one file.
    /// </summary>
    public class tGnc
    {
        #region DEGISKENLER
        /// <summary>
        /// Progress counter. It goes up once per non-empty data row, once after reading ends and
        /// once more when the service reports saved records.
        /// </summary>
        public BarDurum barDurum = new BarDurum();
        public bool dur;
        public String log = string.Empty;

        public List<PoliceSurrogate> police = new List<PoliceSurrogate>();
        /// <summary>
        /// Records already in the pool. TransferAl compares each data row against it, so the caller
        /// must fill it before the call.
        /// </summary>
        public List<HavuzKontrol> KontrolList = new List<HavuzKontrol>();
        /// <summary>
        /// Records built from the sheet. TransferAl only appends to it, so a second call on the
        /// same instance also returns and sends the earlier rows.
        /// </summary>
        private List<PoliceSurrogate> transferListesi = new List<PoliceSurrogate>();
        /// <summary>
        /// Endpoint used both for the pool insert and for every log entry.
        /// </summary>
        public EndpointAddress epPolice;

        public String kullaniciAdi = string.Empty;
        public String sifre = string.Empty;
        public String proxy = string.Empty;

        /// <summary>
        /// Copied unchanged onto each built record.
        /// </summary>
        public bool SanalPos;
        /// <summary>
        /// These credentials are passed with every service call, both the insert and each log
        /// entry.
        /// </summary>
        public String perKullanici = string.Empty;
        public String perSifre = string.Empty;
        /// <summary>
        /// Written to the log entries as their form name.
        /// </summary>
        public String SirketAdi = string.Empty;

        public String dosyaYolu = string.Empty;
        /// <summary>
        /// IsOkunan is the data row count, IsTransfer counts rows built, and IsKaydedilen counts
        /// records the service confirms as saved.
        /// </summary>
        public int IsOkunan;
        public int IsTransfer;
        public int IsKaydedilen;
        public int PerID;
        public String WSKullanici = string.Empty;
        public String WSSifre = string.Empty;

        public int SirketSifre;
        /// <summary>
        /// Counts data rows skipped because KontrolList already holds a matching record.
        /// </summary>
        public int IsKayitli;
        public int IsHatali;
        public bool isProxy;
        public int Limit;
        public TimeSpan Fark;
        public bool isKosullu;
        public bool isDisAcente;
        public DateTime baslangicTarihi;
        public DateTime bitisTarihi;
        /// <summary>
        /// Must be integer text, because the duplicate check runs int.Parse on it for every data
        /// row. If it isn't, each row throws and is dropped.
        /// </summary>
        public String acenteKodu = string.Empty;
        #endregion

        public tGnc()
        {

        }

        public List<PoliceSurrogate> TransferAl()
        {
            // Used only for its extension, which picks the reader type.
            FileInfo fi = new FileInfo(dosyaYolu);

            PoliceSurrogate police;

            #region KONTROL
            using (FileStream fs = File.Open(dosyaYolu, FileMode.Open, FileAccess.Read))
            {

                IExcelDataReader excelReader;

                // The comparison is case-sensitive, so a file ending in ".XLSX" or ".Xls" reaches
                // the throw below.
                if (fi.Extension.Equals(".xls"))
                {
                    //1. Reading from a binary Excel file ('97-2003 format; *.xls)
                    excelReader = ExcelReaderFactory.CreateBinaryReader(fs);
                }
                else if(fi.Extension.Equals(".xlsx"))
                {
                    //2. Reading from a OpenXml Excel file (2007 format; *.xlsx)
                    excelReader = ExcelReaderFactory.CreateOpenXmlReader(fs);
                }
                else {
                    // This throw comes before the try, so it reaches the caller instead of being
                    // logged.
                    throw new Exception("Bu dosya formatı desteklenmemektedir.");
                }

                #region MenüTanım

                try
                {
                    int RowCounter = 0;
                    // One row is the header, so a sheet of 101 rows reports 100 read.
                    IsOkunan = excelReader.RowCount - 1;
                    int fieldCount = excelReader.FieldCount;
                    PoliceBaslik policeBaslik = new PoliceBaslik();

                    while (excelReader.Read())
                    {
                        police = new PoliceSurrogate();

                        #region MenuOkuma
                        // Any exception while handling this row, whether a bad date, a number or a
                        // missing column, is swallowed by the empty catch below. The row is then
                        // dropped silently.
                        try
                        {
                            // Values are taken from the first table of the data set at RowCounter.
                            // RowCounter moves in step with Read, so both point at the same row.
                            var values = excelReader.AsDataSet().Tables[0].Rows[RowCounter].ItemArray;

                            // Row 0 is treated as the header and never produces a record.
                            if (RowCounter == 0)
                            {
                                for (int i = 0; i < fieldCount; i++)
                                {
                                    if (values[i] != null)
                                    {
                                        string baslik = values[i].ToString().Trim();
                                        // Matching is exact after trimming, so casing, spelling
                                        // and the Turkish dotted letters must agree. Headers not
                                        // listed here are ignored, and unmatched fields keep
                                        // PoliceBaslik's defaults.
                                        switch (baslik)
                                        {
                                            case "POLICE NO":
                                                policeBaslik.PoliceNo = i;
                                                break;
                                            case "TANZIM TARİHİ":
                                                policeBaslik.TanzimTarihi = i;
                                                break;
                                            case "BAŞLANGIÇ TARİHİ":
                                                policeBaslik.BaslangicTarihi = i;
                                                break;
                                            case "BİTİŞ TARİHİ":
                                                policeBaslik.BitisTarihi = i;
                                                break;
                                            case "ÜRÜN ADI":
                                                policeBaslik.UrunAdi = i;
                                                break;
                                            case "TC KİMLİK NO":
                                                policeBaslik.TCKimlikNo = i;
                                                break;
                                            case "SİGORTA ETTİREN ÜNVAN":
                                                policeBaslik.SigortaEttirenUnvan = i;
                                                break;
                                            case "PLAKA":
                                                policeBaslik.Plaka = i;
                                                break;
                                            case "ARAÇ MARKASI":
                                                policeBaslik.AracMarkasi = i;
                                                break;
                                            case "ARAÇ MARKA TİPİ":
                                                policeBaslik.AracMarkaTipi = i;
                                                break;
                                            case "ARAÇ MODEL YILI":
                                                policeBaslik.AracModelYili = i;
                                                break;
                                            case "NET PRİM":
                                                policeBaslik.NetPrim = i;
                                                break;
                                            case "BRÜT PRİM":
                                                policeBaslik.BrutPrim = i;
                                                break;
                                            case "KOMİSYON":
                                                policeBaslik.Komisyon = i;
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A data row whose first cell is empty is skipped without touching
                                // any counter or the progress.
                                if (values[0] != DBNull.Value)
                                {
                                    // A row counts as a duplicate when the policy number, the
                                    // zeyil number from column 2, the agent code, the installment
                                    // from column 5 and the DASK branch all match. Columns 2 and 5
                                    // are fixed positions, not header-mapped.
                                    bool contains = KontrolList.Exists(x => (x.HavuzPoliceNo == values[policeBaslik.PoliceNo].ToString())
                                                            && (x.HavuzZeyilNo == values[2].ToString())
                                                            && (x.HavuzAcenteNo == int.Parse(acenteKodu))
                                                            && (x.HavuzTaksitNo == int.Parse(values[5].ToString()))
                                                            && (x.HavuzBransNo == DefaultTanimlar.DASK.Key));

                                    if (!contains)
                                    {

                                        // Company, branch, zeyil, renewal and product values are
                                        // fixed here regardless of the sheet's contents.
                                        police.SirketAdi = DefaultTanimlar.DASK.Value;
                                        police.SirketKodu = DefaultTanimlar.DASK.Key;
                                        police.AcenteNo = acenteKodu;
                                        police.KayitTarihi = DateTime.Now;
                                        police.PoliceNo = values[policeBaslik.PoliceNo].ToString();
                                        police.ZeyilNo = "0";
                                        police.YenilemeNo = "0";
                                        police.ZeyilKodu = "0";
                                        police.UrunKodu = "209";
                                        police.UrunAdi = values[policeBaslik.UrunAdi].ToString();
                                        police.BransNo = 16;
                                        police.Brans = DefaultTanimlar.DASK.Value;
                                        // Only the first ten characters of each date cell are used
                                        // and must read as dd.MM.yyyy. A shorter cell or another
                                        // format throws, and the row is dropped.
                                        police.TanzimTarihi = DateTime.ParseExact(values[policeBaslik.TanzimTarihi].ToString().Substring(0, 10), "dd.MM.yyyy", null);
                                        police.BaslangicTarihi = DateTime.ParseExact(values[policeBaslik.BaslangicTarihi].ToString().Substring(0, 10), "dd.MM.yyyy", null);
                                        police.BitisTarihi = DateTime.ParseExact(values[policeBaslik.BitisTarihi].ToString().Substring(0, 10), "dd.MM.yyyy", null);
                                        police.SigortaEttirenTCVergi = values[policeBaslik.TCKimlikNo].ToString();
                                        police.SigortaEttirenUnvan = values[policeBaslik.SigortaEttirenUnvan].ToString();
                                        // An 11-character identifier is marked as a TC identity
                                        // number, and any other length as a tax number. For
                                        // example, 10 digits gives VergiNo.
                                        police.SEKimlikTipi = police.SigortaEttirenTCVergi.Length == 11 ? (int)Funcs.KimlikTipi.TcKimlik : (int)Funcs.KimlikTipi.VergiNo;
                                        // The surname is the text after the last space and the
                                        // first name is everything before it. For example "AHMET
                                        // CAN YILMAZ" gives surname "YILMAZ" and name "AHMET CAN".
                                        // A title with no space is all first name, with no surname.
                                        int bosluk = police.SigortaEttirenUnvan.LastIndexOf(' ') < 0 ? police.SigortaEttirenUnvan.Length : police.SigortaEttirenUnvan.LastIndexOf(' ');
                                        police.SigortaEttirenSoyadi = police.SigortaEttirenUnvan.Substring(bosluk, police.SigortaEttirenUnvan.Length - bosluk).Trim();
                                        police.SigortaEttirenAdi = police.SigortaEttirenUnvan.Substring(0, bosluk);
                                        // The insured party is always set equal to the
                                        // policyholder: title, names, identifier and identifier
                                        // type.
                                        police.SigortaliUnvan = police.SigortaEttirenUnvan;
                                        police.SigortaliSoyadi = police.SigortaEttirenSoyadi;
                                        police.SigortaliAdi = police.SigortaEttirenAdi;
                                        police.TCVergiNo = police.SigortaEttirenTCVergi;
                                        police.SKimlikTipi = police.SEKimlikTipi;

                                        // A premium is parsed only when its mapped column index is
                                        // above zero. The " TL" suffix is removed first, so "150
                                        // TL" becomes 150, read in the current culture.
                                        if (policeBaslik.NetPrim > 0)
                                        {
                                            police.NetPrim = decimal.Parse(values[policeBaslik.NetPrim].ToString().Replace(" TL", string.Empty));
                                        }
                                        if (policeBaslik.BrutPrim > 0)
                                        {
                                            police.BrutPrim = decimal.Parse(values[policeBaslik.BrutPrim].ToString().Replace(" TL", string.Empty));
                                        }
                                        if (policeBaslik.Komisyon > 0)
                                        {
                                            police.Komisyon = decimal.Parse(values[policeBaslik.Komisyon].ToString().Replace(" TL", string.Empty));
                                        }
                                        // The rate is fixed at 1 and the currency at TL, so the TL
                                        // amounts are plain copies of the parsed premiums.
                                        police.NetPrimTL = police.NetPrim;
                                        police.BrutPrimTL = police.BrutPrim;
                                        police.KomisyonTL = police.Komisyon;
                                        police.SanalPos = this.SanalPos;

                                        police.Kur = 1;
                                        police.DovizTipi = "TL";
                                        // Month and year come from the issue date, not the start
                                        // date.
                                        police.Ay = police.TanzimTarihi.Month;
                                        police.Yil = police.TanzimTarihi.Year;
                                        // A record with no positive net premium, including one
                                        // whose premium column was not mapped, is stored as
                                        // inactive.
                                        police.isAktif = police.NetPrim > 0;
                                        police.isPolice = false;
                                        police.Plaka = values[policeBaslik.Plaka].ToString();
                                        police.Arac = new AracSurregate();
                                        police.Arac.Plaka = police.Plaka;
                                        police.Arac.Marka = police.AracMarkasi = values[policeBaslik.AracMarkasi].ToString();
                                        police.Arac.MarkaTip = police.AracMarkaTipi = values[policeBaslik.AracMarkaTipi].ToString();
                                        police.Arac.ModelYili = police.AracModelYili = values[policeBaslik.AracModelYili].ToString();
                                        // Each policy gets exactly one unpaid installment: number
                                        // 1, due on the start date, for the full gross premium.
                                        police.Taksit = new List<TaksitlerSurregate>();
                                        TaksitlerSurregate taksitler = new TaksitlerSurregate();
                                        taksitler.TaksitNo = 1;
                                        taksitler.Tarih = police.BaslangicTarihi;
                                        taksitler.Tutar = police.BrutPrim;
                                        taksitler.OdenenTutar = 0;
                                        taksitler.isSirket = true;
                                        police.Taksit.Add(taksitler);

                                        police.DisAcente = isDisAcente;

                                        transferListesi.Add(police);
                                        // Counted only after the record has been fully built and
                                        // added, so a row that throws part way is not counted.
                                        IsTransfer++;
                                    }
                                    else
                                    {
                                        IsKayitli++;
                                    }
                                    // Runs for both new and duplicate rows, but not for a row that
                                    // threw.
                                    barDurum.Durum++;
                                }
                            }
                        }
                        catch
                        {

                        }
                        #endregion
                        RowCounter++;
                        // Read returning false normally ends the loop; this extra check stops once
                        // the counter passes the reported row count.
                        if (excelReader.RowCount < RowCounter)
                            break;
                    }
                #endregion
                }
                catch (Exception ex)
                {
                    // Covers failures outside a single row, such as reading the row or field
                    // count. Records built before the failure are still kept.
                    LogEkle("Dosya okunurken hata meydana gelmiştir.", ex.Message);
                }
                log = Durum.Log((int)Funcs.Durum.SirketiGuncelliyor);
                // This progress step runs whether or not reading succeeded.
                barDurum.Durum++;

                // The service is called only when at least one new record was built.
                if (transferListesi.Count > 0)
                    HavuzaGonder();

                // Returns as soon as the insert has been started. The saved count arrives later
                // through the completion handler.
                return transferListesi;
            }
            #endregion
        }

        private void HavuzaGonder()
        {
            // The logged numbers are the data rows read and the records queued for the insert.
            LogEkle(IsOkunan.ToString() + " içerisinden " + IsTransfer.ToString() + " adet hatalı kayıt bulunmuştur.");

            PoliceServiceClient wsClient = new PoliceServiceClient("BasicHttpBinding_IPoliceService", this.epPolice);
            wsClient.HavuzEkleSPCompleted += wsClient_HavuzEkleSPCompleted;
            // The call is asynchronous, so this method returns at once. The client is closed or
            // aborted in the completion handler.
            wsClient.HavuzEkleSPAsync(this.perKullanici, this.perSifre, transferListesi);
        }

        /// <summary>
        /// Runs when the pool insert finishes. A failure, such as a faulted call where reading
        /// e.Result throws, is logged.
        /// </summary>
        private void wsClient_HavuzEkleSPCompleted(object sender, HavuzEkleSPCompletedEventArgs e)
        {
            try
            {
                // This holds the service's per-record results. Each record's isTransfer or isHata
                // flag decides which counter or message applies.
                List<PoliceSurrogate> ps = e.Result;

                if (ps.Count() > 0)
                {
                    // When any record was saved, only the saved count is logged, so errors in the
                    // same reply are not reported. An empty reply logs nothing.
                    if (ps.Where(x => x.isTransfer).Count() > 0)
                    {
                        // Added rather than assigned, so repeated replies on one instance keep
                        // adding up.
                        IsKaydedilen += ps.Where(x => x.isTransfer).Count();
                        this.barDurum.Durum++;
                        LogEkle(IsOkunan.ToString() + " içerisinden " + IsKaydedilen.ToString() + " adet kayıt aktarılmıştır.");
                    }
                    else if (ps.Where(x => x.isHata).Count() > 0)
                    {
                        // Reached only when nothing was saved and at least one record is flagged
                        // as an error.
                        LogEkle(IsOkunan.ToString() + " içerisinden " + ps.Where(x => x.isHata).Count().ToString() +
                            " adet kayıt aktarılmamıştır.", "Transfer Kayıtları Gerçekleştirilirken " + ps.Where(x => x.isHata).Count().ToString() + " adet hata meydana gelmiştir.");
                    }
                }
                ((PoliceServiceClient)sender).Close();
            }
            catch (Exception ex)
            {
                ((PoliceServiceClient)sender).Abort();
                // When there is an inner exception, its message is used because it usually carries
                // the service-side cause.
                LogEkle(IsTransfer.ToString() + " adet kayıt havuza aktarılamadı.", (ex.InnerException ?? ex).Message);
            }
        }
        /// <summary>
        /// Each log entry opens its own client, which is closed when the entry is written; its
        /// outcome is not checked.
        /// </summary>
        private void LogEkle(String aciklama, String tanim = "")
        {
            // The entry is tagged with the DASK key as the table, the company name as the form and
            // the transfer operation type.
            PoliceLogSurregate lsg = new PoliceLogSurregate()
            {
                TabloAdi = DefaultTanimlar.DASK.Key,
                FormAdi = this.SirketAdi,
                IslemTarihi = DateTime.Now,
                LogIslemTipiNo = PoliceLogIslemTipi.Transfer,
                LogAciklama = aciklama,
                LogTanim = tanim,
                PerID = this.PerID,
            };
            PoliceServiceClient wsClient = new PoliceServiceClient("BasicHttpBinding_IPoliceService", this.epPolice);
            // A faulted WCF client cannot be closed cleanly, so it is aborted instead whenever the
            // call reports an error.
            wsClient.PoliceLogEkleCompleted += (s, e) => { if (e.Error == null) wsClient.Close(); else wsClient.Abort(); };
            wsClient.PoliceLogEkleAsync(this.perKullanici, this.perSifre, lsg);
        }
    }
}
