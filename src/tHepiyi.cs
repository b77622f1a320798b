/*
 * Reads a spreadsheet of policy rows from the path in dosyaYolu, turns it into JSON with
 * Aspose.Cells and builds PoliceSurrogate records from the rows. TransferAl saves the workbook as
 * a JSON file next to the spreadsheet, reads that file back and hands the text to jsonOku, which
 * fills transferListesi and the counters IsOkunan, IsTransfer, IsKayitli and IsHatali. A row with
 * a policy number opens a record or repeats one; a row without a number adds an instalment to the
 * record of the numbered row before it, through policeno and zeyilno, which persist across the
 * loop. Pairs listed in kontrol count as already stored and are only counted. PoliceleriKaydet
 * runs only when at least one record is in the list, and TransferAl returns the list either way.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using TBLibrary;

namespace TransferLibrary
{
    public partial class tHepiyi
    {
        /// <summary>
        /// Progress counter: jsonOku raises Durum once after parsing and once more for each row
        /// that has a policy number.
        /// </summary>
        public tbar.BarDurum barDurum = new tbar.BarDurum();
        public System.ServiceModel.EndpointAddress epPolice;
        /// <summary>
        /// Records built by jsonOku are added here, one per new policy and endorsement pair;
        /// TransferAl returns this list.
        /// </summary>
        List<ServicePolice.PoliceSurrogate> transferListesi = new List<ServicePolice.PoliceSurrogate>();
        /// <summary>
        /// Policy and endorsement pairs that are already stored, to be filled before jsonOku runs.
        /// A matching row is counted in IsKayitli, and the instalment rows after it are ignored.
        /// </summary>
        public List<ServicePolice.HavuzKontrol> kontrol = new List<ServicePolice.HavuzKontrol>();
        public List<ServicePolice.PoliceSurrogate> police = new List<ServicePolice.PoliceSurrogate>();
        public List<ServicePolice.PoliceEklerSurregate> ekler = new List<ServicePolice.PoliceEklerSurregate>();
        public List<ServicePolice.HasarSurregate> hasar = new List<ServicePolice.HasarSurregate>();
        public List<ServicePolice.TahsilatHavuzuSurregate> tahsilat = new List<ServicePolice.TahsilatHavuzuSurregate>();
        public string log = string.Empty;
        public string Folder = string.Empty;
        public string Klasor = string.Empty;
        public int IsDogaOkunan;
        public bool dur = false;
        public string kullaniciAdi = string.Empty;
        public string sifre = string.Empty;
        public string perKullanici = string.Empty;
        public string perSifre = string.Empty;
        /// <summary>
        /// Copied into AcenteNo of every record built.
        /// </summary>
        public string acentekodu = string.Empty;
        public bool isProxy = true;
        /// <summary>
        /// When true, every record and its instalments are marked as virtual POS, whatever the row
        /// says.
        /// </summary>
        public bool SanalPos = false;
        public string proxy = string.Empty;
        /// <summary>
        /// Number of non-null entries in the parsed JSON, set once per jsonOku call.
        /// </summary>
        public int IsOkunan;
        /// <summary>
        /// Raised once per record added to transferListesi.
        /// </summary>
        public int IsTransfer;
        public int IsKaydedilen;
        /// <summary>
        /// Raised once per row whose pair is in kontrol, repeats included.
        /// </summary>
        public int IsKayitli;
        /// <summary>
        /// Raised once per row whose processing threw, whether a numbered row or an instalment row.
        /// </summary>
        public int IsHatali;
        public string tcNo = string.Empty;
        /// <summary>
        /// Holds only the message of a failure in parsing or outside the per-row handling.
        /// </summary>
        public string hatalog = string.Empty;
        public int SirketSifre;
        public int PerID;
        public string SirketAdi = string.Empty;
        public bool isFolder;
        public bool isDelete = false;
        /// <summary>
        /// Copied into DisAcente of every record built.
        /// </summary>
        public bool isDisAcente = false;
        public int Limit = 0;
        public TimeSpan Fark;
        public int hatakodu;
        public bool isKosullu = false;
        private ServicePolice.PoliceSurrogate aktifPolice = new ServicePolice.PoliceSurrogate();
        Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
        List<tArex.Police> okunanlar = new List<tArex.Police>();
        /// <summary>
        /// Spreadsheet path; when empty or blank, TransferAl reads nothing and returns the current
        /// list.
        /// </summary>
        public string dosyaYolu = string.Empty;
        public List<TBLibrary.CookieBilgisi> kukiler = new List<TBLibrary.CookieBilgisi>();
        string jsonDosyasi = string.Empty;

        /// <summary>
        /// Replaces kukiler with an empty list and returns false in every case, whether or not that
        /// step throws.
        /// </summary>
        public bool GirisYap()
        {
            try
            {
                kukiler = new List<TBLibrary.CookieBilgisi>();
            }
            catch (Exception)
            {
            }
            return false;
        }

        public List<ServicePolice.PoliceSurrogate> TransferAl()
        {
            if (!string.IsNullOrWhiteSpace(dosyaYolu))
            {
                // The JSON path is dosyaYolu cut before the first occurrence of one fixed text,
                // followed by a fixed suffix. If that text is not in the path, IndexOf returns -1
                // and Substring throws, and TransferAl does not catch that.
                jsonDosyasi = dosyaYolu.Substring(0, dosyaYolu.IndexOf(bl.bdi(-1666909014))) + bl.bdi(-1667188113);

                Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(dosyaYolu);
                // Save with only a path lets Aspose.Cells choose the output format from the file
                // name's extension, so the suffix decides what is written and then read back
                // below.
                workbook.Save(jsonDosyasi);


                // Disposing the reader also closes the FileStream it wraps, so the file is
                // released when the block ends.
                using (StreamReader r = new StreamReader(new FileStream(jsonDosyasi, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                {
                    string json = r.ReadToEnd();
                    jsonOku(json);
                }
            }
            // PoliceleriKaydet runs only when the list holds at least one record.
            if (transferListesi.Count() > 0)
            {
                PoliceleriKaydet();
            }
            return transferListesi;
        }

        /// <summary>
        /// Parses the JSON into Transfer rows and walks them in file order. Every record is built
        /// from its first numbered row, and the unnumbered rows after it add instalments. A failure
        /// in one row is counted and the loop goes on. A failure in parsing lands in hatalog.
        /// </summary>
        public void jsonOku(string json)
        {
            try
            {
                // A JSON text of null yields a null list, so the Count below throws and the outer
                // catch records the message.
                List<Transfer> output = JsonConvert.DeserializeObject<List<Transfer>>(json);
                // Null entries are left out of the count and are skipped in the loop without being
                // counted anywhere.
                IsOkunan = output.Count(x => x != null);
                barDurum.Durum++;
                // These three values carry the last numbered row to the instalment rows that
                // follow it.
                string policeno = string.Empty;
                string zeyilno = string.Empty;
                bool hataliPolice = false;
                foreach (Transfer item in output)
                {
                    ServicePolice.PoliceSurrogate police = new ServicePolice.PoliceSurrogate();
                    // Any error in one row only drops that row and counts it in IsHatali, and the
                    // loop carries on with the next one.
                    try
                    {
                        #region Police Alma

                        if (item != null)
                        {
                            // A row with no policy number is treated as an instalment row of the
                            // last numbered row.
                            if (item.POLICE_NO != null)
                            {

                                policeno = item.POLICE_NO;
                                zeyilno = item.ZEYIL_NO;
                                // Pairs already stored are matched on both numbers.
                                hataliPolice = this.kontrol.Exists(x => x.PoliceNo == policeno && x.ZeyilNo == zeyilno);
                                if (hataliPolice == false)
                                {
                                    // The same policy and endorsement pair can occur twice in one
                                    // file; only its first record row fills the dates, premiums
                                    // and insured party, and only that record is added below.
                                    bool ilkKayit = transferListesi.Where(x => x.PoliceNo == policeno && x.ZeyilNo == zeyilno).Count() == 0;
                                    if (ilkKayit)
                                    {
                                        // Slashes become dots before DateTime.Parse, which uses
                                        // the current culture; a date that does not parse throws
                                        // and drops the row into IsHatali.
                                        police.BaslangicTarihi = DateTime.Parse(item.BASLANGIC_TARIHI.Replace('/', '.'));
                                        police.BitisTarihi = DateTime.Parse(item.BITIS_TARIHI.Replace('/', '.'));
                                        police.TanzimTarihi = DateTime.Parse(item.ONAY_TARIHI.Replace('/', '.'));
                                        police.UrunKodu = item.URUN_NO;
                                        police.UrunAdi = item.URUN_ADI;
                                        police.PoliceNo = item.POLICE_NO;
                                        police.ZeyilNo = item.ZEYIL_NO;
                                        police.YenilemeNo = item.YENILEME_NO;
                                        police.ZeyilKodu = item.ZEYL_TIP_KODU;
                                        police.ZeyilKod = police.ZeyilKodu;
                                        police.SirketAdi = bl.bdi(-1666871938);
                                        police.SirketKodu = bl.bdi(-1666911159);
                                        police.AcenteNo = acentekodu;
                                        police.Ay = police.TanzimTarihi.Month;
                                        police.Yil = police.TanzimTarihi.Year;
                                        police.KayitTarihi = DateTime.Now;
                                        police.NetPrim = Convert.ToDecimal(item.NET_PRIM);
                                        police.BrutPrim = Convert.ToDecimal(item.BRUT_PRIM);
                                        police.Komisyon = Convert.ToDecimal(item.KOMISYON);
                                        // A null currency code throws here and the whole row is
                                        // counted as failed.
                                        police.DovizTipi = item.DOVIZ_CINSI.Trim();
                                        police.NetPrimTL = police.NetPrim;
                                        police.BrutPrimTL = police.BrutPrim;
                                        police.KomisyonTL = police.Komisyon;
                                        police.GiderVergisi = Convert.ToDecimal(item.GDV);
                                        police.GiderVergisiTL = police.GiderVergisi;
                                        police.TrafikGelistirmeFonu = Convert.ToDecimal(item.THGF);
                                        police.TrafikGelistirmeFonuTL = police.TrafikGelistirmeFonu;
                                        police.YSV = Convert.ToDecimal(item.YSV);
                                        police.YSVTL = police.YSV;
                                        police.GuvenceHesapPayi = Convert.ToDecimal(item.GF);
                                        police.GuvenceHesapPayiTL = police.GuvenceHesapPayi;
                                        police.DKomisyon = 0;
                                        // The exchange rate comes from PDvizKuru, then DOVIZ_KURU,
                                        // then defaults to 1. Dots become commas before
                                        // float.Parse, so "32.5" is read as 32.5 only under a
                                        // culture whose decimal separator is a comma.
                                        if (item.PDvizKuru != null)
                                        {
                                            police.Kur = float.Parse(item.PDvizKuru.Replace('.', ','));
                                        }
                                        else if (item.DOVIZ_KURU != null)
                                        {
                                            police.Kur = float.Parse(item.DOVIZ_KURU.Replace('.', ','));
                                        }
                                        else
                                        {
                                            police.Kur = 1;
                                        }

                                        // The row flag is compared with one fixed text; the
                                        // SanalPos field forces true.
                                        police.SanalPos = item.PSanalPOS == bl.bdi(-1666959753) || SanalPos;
                                        try
                                        {
                                            // A rate of 0 is treated as 1, so converted amounts
                                            // never collapse to zero.
                                            if (police.Kur == 0)
                                            {
                                                police.Kur = 1;
                                            }
                                            // For one fixed currency code the rate is forced to 1
                                            // and the TL amounts equal the original ones.
                                            if (police.DovizTipi == bl.bdi(-1666909093))
                                            {
                                                police.Kur = 1;
                                                police.NetPrimTL = police.NetPrim;
                                                police.BrutPrimTL = police.BrutPrim;
                                                police.KomisyonTL = police.Komisyon;
                                                police.GiderVergisiTL = police.GiderVergisi;
                                                police.YSVTL = police.YSV;
                                                police.TrafikGelistirmeFonuTL = police.TrafikGelistirmeFonu;
                                                police.GuvenceHesapPayiTL = police.GuvenceHesapPayi;
                                            }
                                            else
                                            {
                                                // Conversion runs in decimal and is rounded to 2
                                                // places: a net premium of 100 at a rate of 32.5
                                                // gives 3250.00.
                                                police.NetPrimTL = Math.Round(police.NetPrim * Convert.ToDecimal(police.Kur), 2);
                                                police.BrutPrimTL = Math.Round(police.BrutPrim * Convert.ToDecimal(police.Kur), 2);
                                                police.KomisyonTL = Math.Round(police.Komisyon * Convert.ToDecimal(police.Kur), 2);
                                                police.GiderVergisiTL = Math.Round(police.GiderVergisi * Convert.ToDecimal(police.Kur), 2);
                                                police.YSVTL = Math.Round(police.YSV * Convert.ToDecimal(police.Kur), 2);
                                                police.TrafikGelistirmeFonuTL = Math.Round(police.TrafikGelistirmeFonu * Convert.ToDecimal(police.Kur), 2);
                                                police.GuvenceHesapPayiTL = Math.Round(police.GuvenceHesapPayi * Convert.ToDecimal(police.Kur), 2);
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        // The identity number comes from the TC column first. The
                                        // tax column is used only when the TC column is null or
                                        // empty.
                                        police.TCVergiNo = item.TC_KIMLIK_NUMARASI;
                                        if (string.IsNullOrEmpty(police.TCVergiNo))
                                        {
                                            // Without a TC number, the full title is kept as the
                                            // name and the surname is left empty.
                                            police.TCVergiNo = item.VERGI_KIMLIK_NUMARASI;
                                            police.SigortaliAdi = item.SIGORTALI_UNVANI;
                                            police.SigortaliSoyadi = string.Empty;
                                        }
                                        else
                                        {
                                            //Adı soyadı.
                                            String[] strlist = item.SIGORTALI_UNVANI.Split(' ');
                                            // The title is split on single spaces. With three
                                            // words, the first two form the name and the third the
                                            // surname; with four, two and two. Otherwise the first
                                            // word is the name and the second the surname, so a
                                            // one-word title throws and the row is counted in
                                            // IsHatali, and words past the second are dropped.
                                            if (strlist.Count() == 3)
                                            {
                                                police.SigortaliAdi = strlist[0] + bl.bdi(-1666909117) + strlist[1];
                                                police.SigortaliSoyadi = strlist[2];
                                            }
                                            else if(strlist.Count() == 4)
                                            {
                                                police.SigortaliAdi = strlist[0] + bl.bdi(-1666909117) + strlist[1];
                                                police.SigortaliSoyadi = strlist[2] + bl.bdi(-1666909117) + strlist[3];
                                            }
                                            else
                                            {
                                                police.SigortaliAdi = strlist[0];
                                                police.SigortaliSoyadi = strlist[1];
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(police.TCVergiNo))
                                        {
                                            // An 11-character number is typed as a TC number and
                                            // any other length as a tax number.
                                            police.SKimlikTipi = police.TCVergiNo.Length == 11 ? (int)TrmCap.Funcs.KimlikTipi.TcKimlik : (int)TrmCap.Funcs.KimlikTipi.VergiNo;
                                        }
                                    }

                                    // These assignments run for a repeated row too, but its record
                                    // is not added.
                                    police.SigortaliUnvan = item.SIGORTALI_UNVANI;

                                    // The insuring party is set equal to the insured party.
                                    police.SigortaEttirenTCVergi = police.TCVergiNo;
                                    police.SigortaEttirenAdi = police.SigortaliAdi;
                                    police.SigortaEttirenSoyadi = police.SigortaliSoyadi;
                                    if (!string.IsNullOrEmpty(police.SigortaEttirenTCVergi))
                                    {
                                        police.SEKimlikTipi = police.SigortaEttirenTCVergi.Length == 11 ? (int)TrmCap.Funcs.KimlikTipi.TcKimlik : (int)TrmCap.Funcs.KimlikTipi.VergiNo;
                                    }

                                    police.AracKodu = item.MARKA_KODU;
                                    police.AracMarkasi = item.MARKA;
                                    police.AracMarkaTipi = item.TIPI;
                                    police.AracMotorNo = item.MOTOR_NO;
                                    police.AracSasiNo = item.SASI_NO;
                                    police.AracModelYili = item.IMAL_YILI_MODEL;
                                    police.AracKullanimTarzi = item.KULLANIM_KODU;
                                    police.tescilNo = item.TESCIL_BELGE_SERI_KOD;

                                    // The first instalment is numbered 1. It takes its date and
                                    // amount from the row, or, when PTaksitTarihi is null, the
                                    // issue date and the gross premium.
                                    police.Taksit = new List<ServicePolice.TaksitlerSurregate>();
                                    ServicePolice.TaksitlerSurregate porderk = new ServicePolice.TaksitlerSurregate();
                                    porderk.TaksitNo = 1;
                                    if (item.PTaksitTarihi == null)
                                    {
                                        porderk.Tarih = police.TanzimTarihi;
                                        porderk.Tutar = police.BrutPrim;
                                    }
                                    else
                                    {
                                        porderk.Tarih = DateTime.Parse(item.PTaksitTarihi.Replace('/', '.'));
                                        porderk.Tutar = Convert.ToDecimal(item.PTaksitTutari);
                                    }
                                    // A positive instalment on a negative gross premium is
                                    // negated: with a premium of -500 and an instalment of 500,
                                    // the instalment becomes -500.
                                    if (police.BrutPrim < 0 & porderk.Tutar > 0)
                                    {
                                        porderk.Tutar = porderk.Tutar * -1;
                                    }
                                    porderk.OdenenTutar = 0;
                                    porderk.SanalPos = police.SanalPos;
                                    porderk.isSirket = true;
                                    police.Taksit.Add(porderk);
                                    if (!string.IsNullOrEmpty(item.PLAKA))
                                    {
                                        // After Plaka normalises the plate, the digits among its
                                        // first two characters are counted. When exactly one is a
                                        // digit, a fixed prefix is prepended. A plate shorter than
                                        // two characters makes Substring throw, and the plate
                                        // keeps the value Plaka returned.
                                        police.Plaka = Plaka(item.PLAKA);
                                        string plakanumarasi = string.Empty;
                                        try
                                        {
                                            string plaka = police.Plaka.Substring(0, 2);
                                            foreach (char chr in plaka)
                                            {
                                                if (char.IsDigit(chr))
                                                {
                                                    plakanumarasi += chr.ToString();
                                                }
                                            }
                                            if (plakanumarasi.Length == 1)
                                            {
                                                police.Plaka = bl.bdi(-1666911315) + police.Plaka;
                                            }
                                            else if (plakanumarasi.Length == 3)
                                            {
                                                police.Plaka = police.Plaka.Substring(1);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    try
                                    {
                                        // The branch is looked up by ISLEM_TIPI_KODU. An unknown
                                        // code gives BransNo 19 and leaves Brans unset. A code
                                        // that does not convert throws during the search and
                                        // leaves both unset.
                                        Branslar.Brans bransclass = Branslar.branslar.Find(x => x.BransNo == Convert.ToInt32(item.ISLEM_TIPI_KODU));
                                        if (bransclass != null)
                                        {
                                            police.Brans = bransclass.BransAdi;
                                            police.BransNo = bransclass.BransNo;
                                        }
                                        else
                                        {
                                            police.BransNo = 19;
                                        }

                                    }
                                    catch
                                    {
                                    }

                                    // Active by default when the gross premium is not negative;
                                    // the endorsement lookup below can override this.
                                    police.isAktif = police.BrutPrim >= 0;
                                    //Zeyil
                                    try
                                    {
                                        // An empty endorsement code is replaced by a fixed code,
                                        // and that code and null both skip the lookup.
                                        if (police.ZeyilKodu == string.Empty)
                                        {
                                            police.ZeyilKodu = bl.bdi(-1666911315);
                                        }
                                        if (police.ZeyilKodu != bl.bdi(-1666911315) && police.ZeyilKodu != null)
                                        {
                                            // The lookup returns the mapped code and, optionally,
                                            // an active flag. A null code falls back to a fixed
                                            // value, and a flag that is present overrides isAktif.
                                            object[] zeyilObj = ZeyilTipi.Zeyil(police.ZeyilKodu, bl.bdi(-1666911159));
                                            police.ZeyilKodu = zeyilObj[0] == null ? bl.bdi(-1666972350) : zeyilObj[0].ToString();


                                            if (zeyilObj[1] != null)
                                            {
                                                police.isAktif = Convert.ToBoolean(zeyilObj[1].ToString());
                                            }
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    police.isPolice = false;
                                    police.DisAcente = isDisAcente;
                                    // A repeated pair is built but not added, so only the first
                                    // row of each pair yields a record.
                                    if (ilkKayit)
                                    {
                                        transferListesi.Add(police);
                                        IsTransfer += 1;
                                    }
                                }
                                else if (hataliPolice)
                                {
                                    IsKayitli += 1;
                                }
                                // Rows whose pair is already stored also raise progress here;
                                // instalment rows do not.
                                barDurum.Durum++;
                            }
                            else
                            {
                                // Instalment rows act only after a numbered row whose pair was not
                                // stored. Rows before any numbered row are ignored. Rows with an
                                // empty PTaksitTutari are ignored too.
                                if (policeno != string.Empty && (hataliPolice == false))
                                {
                                    try
                                    {
                                        if (!string.IsNullOrEmpty(item.PTaksitTutari))
                                        {
                                            // The lookup matches on policy and endorsement number,
                                            // so instalment rows attach to the record they follow.
                                            police = transferListesi.Where(x => x.PoliceNo == policeno && x.ZeyilNo == zeyilno).FirstOrDefault();
                                            if (police != null)
                                            {
                                                if (police.Taksit == null)
                                                {
                                                    police.Taksit = new List<ServicePolice.TaksitlerSurregate>();
                                                }
                                                ServicePolice.TaksitlerSurregate porder = new ServicePolice.TaksitlerSurregate();
                                                // The first instalment already holds number 1, so
                                                // instalments from these rows get 2, 3 and so on, in
                                                // file order.
                                                porder.TaksitNo = police.Taksit.Count() + 1;
                                                // A null PTaksitTarihi with an amount present throws
                                                // here and is counted below.
                                                porder.Tarih = DateTime.Parse(item.PTaksitTarihi.Replace('/', '.'));
                                                porder.Tutar = Convert.ToDecimal(item.PTaksitTutari);
                                                if (police.BrutPrim < 0 & porder.Tutar > 0)
                                                {
                                                    porder.Tutar = porder.Tutar * -1;
                                                }
                                                porder.OdenenTutar = 0;
                                                porder.SanalPos = police.SanalPos;
                                                porder.isSirket = true;
                                                police.Taksit.Add(porder);
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Counts a failed instalment row; the record and its
                                        // earlier instalments stay as they are.
                                        IsHatali += 1;
                                    }

                                }
                            }
                            #endregion
                        }
                    }
                    catch
                    {
                        // Counts a numbered row that threw. That row's record is not added, and
                        // the values set for it are lost.
                        IsHatali += 1;
                    }
                }
            }
            catch (Exception Exc)
            {
                // The counters and the records built before the failure keep their values.
                hatalog = Exc.Message;
            }
        }        
    }

}
