/*
 * Turns one XML policy export into ServicePolice.PoliceSurrogate objects and appends them to the
 * class's transferListesi. xmlOku loads the document, projects each matching policy element into
 * an anonymous record, then walks the records one at a time. Each record is checked against
 * kontrol by policy, zeyil and yenileme number, and isKosullu decides which records are built. A
 * built record gets dates, vehicle details, signed and currency-converted premiums, party details,
 * installments, a mapped zeyil code and a branch. The shared counters IsOkunan, IsTransfer,
 * IsKayitli and IsHatali and the barDurum progress value advance as it goes, so a caller can read
 * them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using TBLibrary;

namespace TransferLibrary {
    public partial class tGroupama {
        /// <summary>
        /// Reads the export from the file path in Dosya when it is set, otherwise parses the xml
        /// argument. Matching records go into transferListesi, which is returned, and IsOkunan,
        /// IsTransfer, IsKayitli and IsHatali are added to, not reset.
        /// </summary>
        public List<ServicePolice.PoliceSurrogate> xmlOku(string xml="") {
            XDocument xdoc;
            // A null Dosya is not equal to string.Empty, so it takes the Load branch. Load and
            // Parse failures, including parsing the default empty xml argument, are not caught
            // here, so they reach the caller before any counter changes.
            if (Dosya != string.Empty) {
                xdoc = XDocument.Load(Dosya);
            }
            else {
                xdoc = XDocument.Parse(xml);
            }
            // The query is lazy, so every element lookup runs again on each enumeration: once for
            // Count below and once in the loop. A missing element makes FirstOrDefault return null
            // and .Value throw; that policy is then projected as null. The four premium fields read
            // the same element, so they always hold the same number.
            var kayitlar = xdoc.Descendants(bl.bdi(-1666736776)).Select(c => { try { return new {
                PoliceNo = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736829)).FirstOrDefault().Value,
                PoliceJenerasyon = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736827)).FirstOrDefault().Value,
                PoliceDekontSeri = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736843)).FirstOrDefault().Value,
                PoliceKatSayisi = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736815)).FirstOrDefault().Value,
                UrunKodu = c.Descendants(bl.bdi(-1666736867)).Descendants(bl.bdi(-1666737898)).FirstOrDefault().Value,
                PoliceKodu = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736841)).FirstOrDefault().Value,
                PoliceDekontKod = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736843)).FirstOrDefault().Value,
                DuzenlemeTarihi = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736875)).FirstOrDefault().Value,
                BaslangicTarihi = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736854)).FirstOrDefault().Value,
                BitisTarihi = c.Descendants(bl.bdi(-1666736876)).Descendants(bl.bdi(-1666736881)).FirstOrDefault().Value,
                ReeskontNetPrim = c.Descendants(bl.bdi(-1666736873)).Select(z => z.Value).Select(z => Convert.ToDecimal(z.SubFix(z, 2))).FirstOrDefault(),
                ReeskontBrutPrim = c.Descendants(bl.bdi(-1666736873)).Select(z => z.Value).Select(z => Convert.ToDecimal(z.SubFix(z, 2))).FirstOrDefault(),
                ReeskontKomisyon = c.Descendants(bl.bdi(-1666736873)).Select(z => z.Value).Select(z => Convert.ToDecimal(z.SubFix(z, 2))).FirstOrDefault(),
                ReeskontDigerVergiler = c.Descendants(bl.bdi(-1666736873)).Select(z => z.Value).Select(z => Convert.ToDecimal(z.SubFix(z, 2))).FirstOrDefault(),
                PoliceMunferidZeyil = c.Descendants(bl.bdi(-1666736862)).Descendants(bl.bdi(-1666738084)).FirstOrDefault().Value,
                DovizKurBedeli = c.Descendants(bl.bdi(-1666736864)).Select(z => new { a = z.Descendants(bl.bdi(-1666737958)).FirstOrDefault().Value == bl.bdi(-1666737956) ? "TL" : (z.Descendants(bl.bdi(-1666737958)).FirstOrDefault().Value == "USD" ? "USD" : ""), b = z.Descendants(bl.bdi(-1666737915)).FirstOrDefault().Value }).Select(z => z.a == "USD" ? Convert.ToSingle(z.b.SubFix(z.b, 2)) : 1).FirstOrDefault(),
                DovizTipiAciklamasi = c.Descendants(bl.bdi(-1666736864)).Descendants(bl.bdi(-1666737880)).Select(z => z.Descendants(bl.bdi(-1666738045)).FirstOrDefault().Value == bl.bdi(-1666738041) ? "TL" : (z.Descendants(bl.bdi(-1666738045)).FirstOrDefault().Value == "USD" ? "USD" : "")).FirstOrDefault(),
                Sigortalilar = c.Descendants(bl.bdi(-1666738035)).Descendants(bl.bdi(-1666738029)).Select(z => new {
                    VergiAd = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738082)).FirstOrDefault().Value,
                    Soyadi = "",
                    VergiTCKimlikNo = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738059)).FirstOrDefault().Value == "" ? z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738062)).FirstOrDefault().Value : z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738059)).FirstOrDefault().Value,
                    VergiNo = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738064)).FirstOrDefault().Value,
                    VergiKapsam = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738074)).FirstOrDefault().Value,
                    VergiDairesiKod = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738069)).FirstOrDefault().Value,
                    AdreseIlAciklama = z.Descendants(bl.bdi(-1666738020)).Descendants(bl.bdi(-1666738047)).FirstOrDefault().Value,
                    AdreseIlceAciklama = z.Descendants(bl.bdi(-1666738020)).Descendants(bl.bdi(-1666738049)).FirstOrDefault().Value,
                    Adres = z.Descendants(bl.bdi(-1666738052)).Descendants(bl.bdi(-1666738076)).FirstOrDefault().Value
                }),
                SigortaEttirenler = c.Descendants(bl.bdi(-1666738035)).Descendants(bl.bdi(-1666738029)).Select(z => new {
                    VergiAd = z.Descendants(bl.bdi(-1666738034)).Descendants(bl.bdi(-1666738082)).FirstOrDefault().Value,
                    Soyadi = "",
                    VergiTCKimlikNo = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738059)).FirstOrDefault().Value == "" ? (z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738062)).FirstOrDefault().Value == "" ? z.Descendants(bl.bdi(-1666738034)).Descendants(bl.bdi(-1666738059)).FirstOrDefault().Value : z.Descendants(bl.bdi(-1666738034)).Descendants(bl.bdi(-1666738062)).FirstOrDefault().Value) : z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738059)).FirstOrDefault().Value,
                    VergiNo = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738064)).FirstOrDefault().Value == "" ? z.Descendants(bl.bdi(-1666738034)).Descendants(bl.bdi(-1666738064)).FirstOrDefault().Value : z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738064)).FirstOrDefault().Value,
                    VergiKapsam = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738074)).FirstOrDefault().Value,
                    VergiDairesiKod = z.Descendants(bl.bdi(-1666738031)).Descendants(bl.bdi(-1666738069)).FirstOrDefault().Value,
                    AdreseIlAciklama = z.Descendants(bl.bdi(-1666738020)).Descendants(bl.bdi(-1666738047)).FirstOrDefault().Value,
                    AdreseIlceAciklama = z.Descendants(bl.bdi(-1666738020)).Descendants(bl.bdi(-1666738049)).FirstOrDefault().Value,
                    Adres = z.Descendants(bl.bdi(-1666738052)).Descendants(bl.bdi(-1666738076)).FirstOrDefault().Value
                }),
                TaksitBilgileri = c.Descendants(bl.bdi(-1666738054)).Descendants(bl.bdi(-1666738037)).Select(z => new {
                    TaksitBilgisi = z.Descendants(bl.bdi(-1666738039)).Select(k => new {
                        TaksitPrimi = Convert.ToDecimal(k.Descendants(bl.bdi(-1666738038)).FirstOrDefault().Value.Replace(bl.bdi(-1666738068), bl.bdi(-1666738070))),
                        TaksitOdemeTarihi = k.Descendants(bl.bdi(-1666738047)).FirstOrDefault().Value
                    })
                }),
                PoliceAciklama = c.Descendants(bl.bdi(-1666738038)).Descendants(bl.bdi(-1666738072)).Select(z=> new {
                    Aciklama = z.Descendants(bl.bdi(-1666738032)).Select(k => new {
                        AciklamaAdi = k.Descendants(bl.bdi(-1666738074)).FirstOrDefault().Value,
                        AciklamaDegeri = k.Descendants(bl.bdi(-1666738033)).FirstOrDefault().Value
                    })
                })
            }; } catch { return null; } });
            // Counting runs the projection too; a policy that fails there counts as read here.
            IsOkunan += kayitlar.Count();
            // Progress advances once here and once more for each record below, in every outcome,
            // so N records move barDurum.Durum by N + 1; for 3 records that is 4.
            barDurum.Durum += 1;
            // Errors are caught per policy, so one bad record, a null one among them, adds to
            // IsHatali and the loop moves on to the next.
            foreach (var res in kayitlar) {
                // Sigortalilar, SigortaEttirenler, TaksitBilgileri and PoliceAciklama are lazy
                // queries held inside each record, so the projection's own try does not cover
                // them. A missing element inside them throws only when the loops below enumerate
                // them, and the catch at the end of this block then counts the policy in IsHatali.
                try {
                    ServicePolice.PoliceSurrogate p = new ServicePolice.PoliceSurrogate();
                    // Because & binds tighter than |, the test reads as (no match and not
                    // isKosullu) or (a match and isKosullu). Normal mode builds only policies
                    // absent from kontrol, conditional mode builds only those already in it, and
                    // every other policy is counted in IsKayitli. Neither operator short-circuits,
                    // so kontrol is scanned twice per record.
                    if (kontrol.Where(c => c.PoliceNo == res.PoliceNo && c.ZeyilNo == res.PoliceJenerasyon && c.YenilemeNo == res.PoliceDekontSeri).Count() == 0 & !isKosullu | kontrol.Where(c => c.PoliceNo == res.PoliceNo && c.ZeyilNo == res.PoliceJenerasyon && c.YenilemeNo == res.PoliceDekontSeri).Count() > 0 & isKosullu) {
                        // Each date string is cut at fixed positions: characters 0 to 3 become the
                        // year, 5 to 6 the month and 8 to 9 the day. They are rejoined day first
                        // around a separator constant and parsed by Convert.ToDateTime with the
                        // current culture. A string shorter than ten characters throws, and the
                        // policy counts in IsHatali.
                        p.TanzimTarihi = Convert.ToDateTime(res.DuzenlemeTarihi.Substring(8, 2)+bl.bdi(-1666909014)+res.DuzenlemeTarihi.Substring(5, 2)+bl.bdi(-1666909014)+res.DuzenlemeTarihi.Substring(0, 4));
                        p.BaslangicTarihi = Convert.ToDateTime(res.BaslangicTarihi.Substring(8, 2) + bl.bdi(-1666909014) + res.BaslangicTarihi.Substring(5, 2) + bl.bdi(-1666909014) + res.BaslangicTarihi.Substring(0, 4));
                        p.BitisTarihi = Convert.ToDateTime(res.BitisTarihi.Substring(8, 2) + bl.bdi(-1666909014) + res.BitisTarihi.Substring(5, 2) + bl.bdi(-1666909014) + res.BitisTarihi.Substring(0, 4));
                        p.UrunKodu = res.UrunKodu;
                        p.PoliceNo = res.PoliceNo;
                        p.ZeyilNo = res.PoliceJenerasyon;
                        p.YenilemeNo = res.PoliceDekontSeri;
                        p.ZeyilKodu = res.PoliceKodu;
                        p.SirketAdi = bl.bdi(-1666909374);
                        p.SirketKodu = bl.bdi(-1666916803);
                        // isAktif is true only when the PoliceMunferidZeyil value equals one fixed
                        // constant, and it decides the sign of the premiums further down.
                        p.isAktif = res.PoliceMunferidZeyil == bl.bdi(-1666741957);
                        p.DKomisyon = 0;
                        p.SirketID = SirketSifre;
                        p.AcenteNo = res.PoliceKatSayisi;
                        // Ay and Yil are taken from TanzimTarihi, not from BaslangicTarihi.
                        p.Ay = p.TanzimTarihi.Month;
                        p.Yil = p.TanzimTarihi.Year;
                        p.SanalPos = SanalPos;
                        p.Plaka = string.Empty;
                        // Every description entry is tested against every key with Contains. An
                        // entry whose name holds several keys sets several fields, and when
                        // several entries match the same key the last one in document order wins.
                        // A field with no matching entry keeps the value it already had; Plaka was
                        // just set to empty.
                        foreach (var s in res.PoliceAciklama) {
                            foreach (var v in s.Aciklama) {
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666737946))) {
                                    p.Plaka = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666821361))) {
                                    p.AracMarkasi = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666762691))) {
                                    p.AracMarkaTipi = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666849345))) {
                                    p.AracMotorNo = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666849202))) {
                                    p.AracSasiNo = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666762547))) {
                                    p.AracTrafikCikis = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666762543))) {
                                    p.TrafikTescilTarihi = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666762523))) {
                                    p.AracKullanimTarzi = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666762615))) {
                                    p.tescilKod = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1666762593))) {
                                    p.tescilNo = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1667193953))) {
                                    p.OncekiAcenteKodu = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1667193924))) {
                                    p.OncekiPoliceNo = v.AciklamaDegeri;
                                }
                                if (v.AciklamaAdi.ToString().Contains(bl.bdi(-1667191715))) {
                                    p.OncekiYenilemeNo = v.AciklamaDegeri;
                                }
                            }
                        }
                        // Only the first two plate characters are inspected for digits. When
                        // exactly one of them is a digit, the constant that is also compared with
                        // ZeyilNo and used as the default zeyil code is put in front of the plate;
                        // with no digits or two digits the plate stays as it is. A plate shorter
                        // than two characters makes Substring throw, and the empty catch leaves
                        // the plate unchanged.
                        if (p.Plaka != string.Empty) {
                            try {
                                string s = string.Empty;
                                foreach (char c in p.Plaka.Substring(0, 2)) {
                                    if (char.IsDigit(c)) {
                                        s += c.ToString();
                                    }
                                }
                                if (s.Length == 1) {
                                    p.Plaka = bl.bdi(-1666911315) + p.Plaka;
                                }
                                else if (s.Length == 3) {
                                    p.Plaka = p.Plaka.Substring(1);
                                }
                            }
                            catch {
                            }
                        }
                        // Inactive policies get all four amounts negated. A premium element of
                        // 1200 yields 1200 in each field when isAktif is true and -1200 when it is
                        // false.
                        if (p.isAktif) {
                            p.NetPrim = res.ReeskontNetPrim;
                            p.BrutPrim = res.ReeskontBrutPrim;
                            p.Komisyon = res.ReeskontKomisyon;
                            p.GiderVergisi = res.ReeskontDigerVergiler;
                        }
                        else {
                            p.NetPrim = res.ReeskontNetPrim * -1;
                            p.BrutPrim = res.ReeskontBrutPrim * -1;
                            p.Komisyon = res.ReeskontKomisyon * -1;
                            p.GiderVergisi = res.ReeskontDigerVergiler * -1;
                        }
                        // For active policies whose ZeyilNo differs from the constant, the five
                        // listed zeyil codes force the amounts negative. The test sees the code as
                        // it came from the export, because the mapping through ZeyilTipi happens
                        // further down. A positive 300 becomes -300, while zero or a negative
                        // amount is left as it is.
                        if (p.isAktif & p.ZeyilNo != bl.bdi(-1666911315)) {
                            if (p.ZeyilKodu == bl.bdi(-1666868580) || p.ZeyilKodu == bl.bdi(-1666868574) || p.ZeyilKodu == bl.bdi(-1666874914) || p.ZeyilKodu == bl.bdi(-1666868412) || p.ZeyilKodu == bl.bdi(-1666868470)) {
                                if (p.NetPrim > 0) {
                                    p.NetPrim = res.ReeskontNetPrim * -1;
                                    p.BrutPrim = res.ReeskontBrutPrim * -1;
                                    p.Komisyon = res.ReeskontKomisyon * -1;
                                    p.GiderVergisi = res.ReeskontDigerVergiler * -1;
                                }
                            }
                        }
                        // A currency description equal to one constant, or a product code equal to
                        // another, forces the constant currency and a rate of 1. The same constant
                        // is tested below, so such policies take the plain copy branch and keep
                        // their amounts.
                        if (res.DovizTipiAciklamasi == bl.bdi(-1666846339) || p.UrunKodu == bl.bdi(-1667191694)) {
                            p.DovizTipi = bl.bdi(-1666909093);
                            p.Kur = 1;
                        }
                        else {
                            p.DovizTipi = res.DovizTipiAciklamasi;
                            // DovizKurBedeli is the parsed rate only for USD and 1
                            // otherwise. It is read from a different element path than
                            // DovizTipiAciklamasi, so the type and the rate can disagree.
                            p.Kur = res.DovizKurBedeli;
                        }
                        try {
                            // A zero rate becomes 1, so the divisions below cannot divide by zero.
                            // The catch is empty, so a conversion failure, such as a float rate
                            // too large for decimal, leaves the amounts partly converted and the
                            // policy is still added.
                            if (p.Kur == 0) {
                                p.Kur = 1;
                            }
                            if (p.DovizTipi == bl.bdi(-1666909093)) {
                                p.NetPrimTL = p.NetPrim;
                                p.BrutPrimTL = p.BrutPrim;
                                p.KomisyonTL = p.Komisyon;
                                p.GiderVergisiTL = p.GiderVergisi;
                                // YSV, TrafikGelistirmeFonu and GuvenceHesapPayi are not assigned
                                // earlier in this method, so their TL copies and converted values
                                // start from whatever the new object holds.
                                p.YSVTL = p.YSV;
                                p.TrafikGelistirmeFonuTL = p.TrafikGelistirmeFonu;
                                p.GuvenceHesapPayiTL = p.GuvenceHesapPayi;
                            }
                            else {
                                // In the foreign-currency branch, the export amounts are treated
                                // as local currency and kept in the TL fields. The base amounts
                                // are then divided by Kur in decimal and rounded to 2 places.
                                // For example, 1000 at rate 20 gives 50.00.
                                p.NetPrimTL = p.NetPrim;
                                p.BrutPrimTL = p.BrutPrim;
                                p.KomisyonTL = p.Komisyon;
                                p.GiderVergisiTL = p.GiderVergisi;
                                p.YSVTL = p.YSV;
                                p.TrafikGelistirmeFonuTL = p.TrafikGelistirmeFonu;
                                p.GuvenceHesapPayiTL = p.GuvenceHesapPayi;
                                p.NetPrim = Math.Round(p.NetPrimTL / Convert.ToDecimal(p.Kur), 2);
                                p.BrutPrim = Math.Round(p.BrutPrimTL / Convert.ToDecimal(p.Kur), 2);
                                p.Komisyon = Math.Round(p.KomisyonTL / Convert.ToDecimal(p.Kur), 2);
                                p.GiderVergisi = Math.Round(p.GiderVergisiTL / Convert.ToDecimal(p.Kur), 2);
                                p.YSV = Math.Round(p.YSVTL / Convert.ToDecimal(p.Kur), 2);
                                p.TrafikGelistirmeFonu = Math.Round(p.TrafikGelistirmeFonuTL / Convert.ToDecimal(p.Kur), 2);
                                p.GuvenceHesapPayi = Math.Round(p.GuvenceHesapPayiTL / Convert.ToDecimal(p.Kur), 2);
                            }
                        }
                        catch {
                        }
                        // Sigortalilar and SigortaEttirenler select the same elements, and each
                        // pass of the loop overwrites the fields, so the last entry decides the
                        // party stored. With no entries the fields are left unset. isTC is true
                        // only for an 11-character number.
                        foreach (var s in res.Sigortalilar) {
                            p.SigortaliAdi = s.VergiAd;
                            p.SigortaliAdres = s.Adres;
                            p.SigortaliIlAdi = s.AdreseIlAciklama;
                            p.SigortaliIlceAdi = s.AdreseIlceAciklama;
                            p.SigortaliSoyadi = s.Soyadi;
                            // With no TC number, the tax number is used.
                            if (!string.IsNullOrEmpty(s.VergiTCKimlikNo)) {
                                p.TCVergiNo = s.VergiTCKimlikNo;
                                p.isTC = s.VergiTCKimlikNo.Length == 11;
                            }
                            else {
                                p.TCVergiNo = s.VergiNo;
                                p.isTC = false;
                            }
                        }
                        // The policyholder's number is tried first from the insured group's TC
                        // element, so whenever that element is filled both parties get the same
                        // number. Its name, however, comes from the second child group.
                        foreach (var s in res.SigortaEttirenler) {
                            p.SigortaEttirenAdi = s.VergiAd;
                            p.SigortaEttirenAdresi = s.Adres;
                            p.SigortaEttirenIlAdi = s.AdreseIlAciklama;
                            p.SigortaEttirenIlceAdi = s.AdreseIlceAciklama;
                            p.SigortaEttirenSoyadi = s.Soyadi;
                            if (!string.IsNullOrEmpty(s.VergiTCKimlikNo)) {
                                p.SigortaEttirenTCVergi = s.VergiTCKimlikNo;
                                p.SigortaEttirenisTC = s.VergiTCKimlikNo.Length == 11;
                            }
                            else {
                                p.SigortaEttirenTCVergi = s.VergiNo;
                                p.SigortaEttirenisTC = false;
                            }
                        }
                        // Installments are numbered from 1 across every group in document order,
                        // so two groups with two entries each give numbers 1 to 4. Their dates use
                        // the same fixed-position parsing as the policy dates.
                        p.Taksit = new List<ServicePolice.TaksitlerSurregate>();
                        int sira = 1;
                        foreach (var v in res.TaksitBilgileri) {
                            foreach (var kk in v.TaksitBilgisi) {
                                ServicePolice.TaksitlerSurregate k = new ServicePolice.TaksitlerSurregate();
                                k.TaksitNo = sira;
                                k.Tarih = Convert.ToDateTime(kk.TaksitOdemeTarihi.Substring(8, 2) +bl.bdi(-1666909014)+ kk.TaksitOdemeTarihi.Substring(5, 2) + bl.bdi(-1666909014) + kk.TaksitOdemeTarihi.Substring(0, 4));
                                k.Tutar = kk.TaksitPrimi;
                                // When the gross premium ended up negative, positive installment
                                // amounts are flipped to match: a BrutPrim of -500 with an
                                // installment of 250 stores -250.
                                if (p.BrutPrim < 0 & k.Tutar > 0)
                                {
                                    k.Tutar = k.Tutar * -1;
                                }
                                // Paid and received amounts start at zero, and each installment
                                // carries the policy's SanalPos.
                                k.OdenenTutar = 0;
                                k.AlinanTutar = 0;
                                k.SanalPos = p.SanalPos;
                                k.isPolice = false;
                                k.isSirket = true;
                                p.Taksit.Add(k);
                                sira++;
                            }
                        }
                        try {
                            // An empty zeyil code is replaced by a default constant. Any other
                            // code is mapped through ZeyilTipi.Zeyil with the company code
                            // constant, and a null first result becomes a second fallback
                            // constant. An exception leaves ZeyilKodu as it stood.
                            if (string.IsNullOrEmpty(p.ZeyilKodu)) {
                                p.ZeyilKodu = bl.bdi(-1666911315);
                            }
                            if (p.ZeyilKodu != bl.bdi(-1666911315)) {
                                string[] zt = ZeyilTipi.Zeyil(p.ZeyilKodu, bl.bdi(-1666916803));
                                p.ZeyilKodu = zt[0] == null ? bl.bdi(-1666972350) : zt[0];
                            }
                        }
                        catch {
                        }
                        try {
                            // The branch is looked up by the company code constant and UrunKodu,
                            // and Find returns the first match. Without a match only BransNo is
                            // set, to 19, and Brans stays unset.
                            var brans = Branslar.branslar.Find(c => c.SirketKodu == bl.bdi(-1666916803) & c.UrunKodu == p.UrunKodu);
                            if (brans != null) {
                                p.Brans = brans.BransAdi;
                                p.BransNo = brans.BransNo;
                            }
                            else {
                                p.BransNo = 19;
                            }
                        }
                        catch {
                        }
                        p.isPolice = false;
                        // Soyadi is always empty in the projection, so the title is the insured's
                        // name followed by the separator constant.
                        p.SigortaliUnvan = p.SigortaliAdi+bl.bdi(-1666909117) + p.SigortaliSoyadi;
                        p.DisAcente = isDisAcente;
                        // The list is only appended to here, so repeated calls keep the results of
                        // earlier ones.
                        transferListesi.Add(p);
                        IsTransfer += 1;
                    }
                    else {
                        IsKayitli += 1;
                    }
                    barDurum.Durum += 1;
                }
                catch {
                    IsHatali += 1;
                    barDurum.Durum += 1;
                }
            }
            // The returned list is the transferListesi object itself, so a later change made
            // through either reference is seen through both.
            return transferListesi;
        }
    }
}
