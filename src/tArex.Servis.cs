/*
 * Fetches policy details from an insurer's web service, maps them onto the pool's PoliceSurrogate
 * shape and sends them to the pool with log entries. excelOku reads policy and endorsement numbers
 * from a spreadsheet and, for each row, posts a request through policeTekListeAl and hands the XML
 * answer to PoliceIsle. PoliceIsle deserialises the answer through the nested Envelope classes,
 * keeps or skips the policy against kontrol, and fills transferListesi while raising the counters.
 * HavuzaGonder sends transferListesi in one asynchronous call, and HavuzEkleTamamlandi raises
 * IsKaydedilen from the answer on a pool thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ExcelDataReader;
using System.Net;
using System.IO;
using System.Data;
using TransferLibrary.ServicePolice;

namespace TransferLibrary
{
	public partial class tArex
	{
		/// <summary>
		/// Must run after transferListesi is filled. It logs the read and transferred counts, then
		/// sends the whole list in one call whose answer arrives later in HavuzEkleTamamlandi.
		/// </summary>
		void HavuzaGonder()
		{
			LogEkle(IsOkunan + " adet kayıt okundu. " + IsTransfer + " adet kayıt transfer edildi.", string.Empty);

			PoliceServiceClient servis = new PoliceServiceClient ("BasicHttpBinding_IPoliceService", this.epPolice);
			// The handler is attached before the call is queued.
			servis.HavuzEkleSPCompleted += HavuzEkleTamamlandi;
			servis.HavuzEkleSPAsync (this.perKullanici, this.perSifre, this.transferListesi);
		}
		void HavuzEkleTamamlandi (object sender, HavuzEkleSPCompletedEventArgs e)
		{
			try {
				// Result throws when the call failed. Control then goes to the catch, which aborts
				// the client and logs the inner error when there is one, since Result wraps it.
				var sonuc = e.Result;

				if (sonuc.Count() > 0)
				{
					// Items with EskiZeyil above zero are added to IsKaydedilen, which the caller
					// waits on. Example: three items with EskiZeyil 1, 1 and 0 add 2 and log that
					// count. Only when no item is above zero is the zero count logged with the
					// detail text, and IsKaydedilen then stays unchanged.
					if (sonuc.Where(x=> x.EskiZeyil > 0).Count() > 0)
					{
						this.IsKaydedilen += sonuc.Where(x=> x.EskiZeyil > 0).Count();
						// barDurum.Durum is the progress counter; here it moves one step for the
						// whole batch.
						this.barDurum.Durum++;
						LogEkle(IsOkunan + " adet kayıt okundu. " + this.IsKaydedilen + " adet kayıt eklendi.", string.Empty);
					}
					else if (sonuc.Where(x => x.EskiZeyil == 0).Count() > 0)
					{
						LogEkle(IsOkunan + " adet kayıt okundu. " + sonuc.Where(x => x.EskiZeyil == 0).Count() + " adet kayıt eklendi.", "DETAYLI LOG AÇIKLAMASI");
					}
				}
				((PoliceServiceClient)sender).Close();
			}
			catch (Exception ex) {
				((PoliceServiceClient)sender).Abort();
				LogEkle(IsTransfer + " adet kayıt havuza aktarılamadı.", (ex.InnerException ?? ex).Message);
			}
		}
		/// <summary>
		/// Builds a log row stamped with local time and this transfer's SirketAdi and PerID, then
		/// sends it on a fresh client that closes on success and aborts on failure. Nothing waits
		/// for the result.
		/// </summary>
		void LogEkle ( string aciklama , string tanim)
		{
			PoliceLogSurregate log = new PoliceLogSurregate();
			log.TabloAdi = "POLICE_TRANSFER";
			log.FormAdi = this.SirketAdi;
			log.IslemTarihi = DateTime.Now;
			log.LogIslemTipiNo = PoliceLogIslemTipi.Transfer;
			log.LogAciklama = aciklama;
			log.LogTanim = tanim;
			log.PerID = this.PerID;

			PoliceServiceClient servis = new PoliceServiceClient ("BasicHttpBinding_IPoliceService", this.epPolice);
			// The lambda captures servis, so each call's handler closes its own client.
			servis.PoliceLogEkleCompleted += (s, e) => { if (e.Error == null) servis.Close(); else servis.Abort(); };
			servis.PoliceLogEkleAsync (this.perKullanici, this.perSifre, log);
		}

		/// <summary>
		/// Asks the service for the policies between t1 and t2 and returns the answer body as
		/// unparsed text.
		/// </summary>
		public string policeListeAl()
		{
			string s1 = string.Empty;
			string s2 = string.Empty;
			string sy1 = string.Empty;
			string sy2 = string.Empty;

			// Month and day are left-padded to two digits: month 3 gives "03" and day 12 stays
			// "12", so each date goes out as year-MM-dd.
			int deger = t1.Month;
			if (deger.ToString ().Length == 1) {
				s1 = "0" + t1.Month.ToString ();
			} else {
				s1 = t1.Month.ToString ();
			}
			// sy2 holds t2's month and sy1 holds its day; they are joined in that order below.
			deger = t2.Month;
			if (deger.ToString ().Length == 1) {
				sy2 = "0" + t2.Month.ToString ();
			} else {
				sy2 = t2.Month.ToString ();
			}
			deger = t1.Day;
			if (deger.ToString ().Length == 1) {
				s2 = "0" + t1.Day.ToString ();
			} else {
				s2 = t1.Day.ToString ();
			}
			deger = t2.Day;
			if (deger.ToString ().Length == 1) {
				sy1 = "0" + t2.Day.ToString ();
			} else {
				sy1 = t2.Day.ToString ();
			}


			// JSON body carrying the web-service user and password, the agent code and password,
			// and the range as SDate and EDate.
			var kurallar = "{\"username\":\"" +this.WSKullanici+ "\",  \"password\":\""+this.WSSifre+ "\",  \"AgentCode\":\""+this.kullaniciAdi+ "\",  \"AgentPassword\":\""+this.sifre+ "\",  \"SDate\":\""+this.t1.Year+"-"+s1+"-"+s2+"\",  \"EDate\":\""+this.t2.Year+"-"+sy2+"-"+sy1+"\"}";

			var veri = Encoding.UTF8.GetBytes (kurallar);
			var request = (HttpWebRequest)WebRequest.Create("http://permil.aegonemeklilik.com.tr/Service/PoliceInformation");
			// A proxy is used when this transfer asks for one or when proxy credentials are
			// configured in Degiskenler; credentials are attached only in the latter case. The
			// true argument bypasses the proxy for local addresses.
			if (this.isProxy || Degiskenler.isProxySifreKullan)
			{
				WebProxy myProxy = new WebProxy(this.proxy, true);
				if (Degiskenler.isProxySifreKullan)
				{
					myProxy.Credentials = new NetworkCredential(Degiskenler.proxyKullaniciAdi, Degiskenler.proxySifre);
				}
				request.Proxy = myProxy;
			}
			request.Method = "POST";
			request.ContentLength = veri.Length;
			request.Accept = "Accept-Encoding: gzip,deflate";
			request.Host = "permil.aegonemeklilik.com.tr";
			request.Headers.Add("Keep-Alive: 300");
			request.ContentType = "application/x-www-form-urlencoded";
			request.Headers.Add ("SOAPAction: \"http://tempuri.org/IPoliceService/PoliceDetail\"");

			// The request stream is written and closed before GetResponse, and exactly
			// ContentLength bytes go into it.
			var istekAkisi = request.GetRequestStream();

			istekAkisi.Write(veri, 0, veri.Length);
			istekAkisi.Close();
			// The using disposes the response once its text has been read.
			var cevap= request.GetResponse();
			var okuyucu = new StreamReader(cevap.GetResponseStream(), Encoding.UTF8);
			using (cevap) return okuyucu.ReadToEnd();
		}
		/// <summary>
		/// Requests the detail of one policy. yNo goes out as RenewalNo and sNo as IssueNo, the
		/// reverse of their order in the parameter list; excelOku passes "0" for both and the
		/// spreadsheet's endorsement number as ekNo.
		/// </summary>
		public string policeTekListeAl( string pNo, string yNo, string sNo, string ekNo)
		{
			var kurallar = "{\"username\":\"" +this.WSKullanici+ "\",  \"password\":\""+this.WSSifre+ "\",  \"AgentCode\":\""+this.kullaniciAdi+ "\",  \"AgentPassword\":\""+this.sifre+ "\",  \"PoliceNo\":\""+pNo+ "\",  \"IssueNo\":\""+sNo+ "\",  \"RenewalNo\":\""+yNo+ "\",  \"EndorsementNo\":\""+ekNo+ "\"}";
			var veri = Encoding.UTF8.GetBytes (kurallar);

			var request = (HttpWebRequest)WebRequest.Create("http://permil.aegonemeklilik.com.tr/Service/PoliceInformation");

			if (this.isProxy || Degiskenler.isProxySifreKullan) {
				WebProxy myProxy = new WebProxy(this.proxy, true);
				if (Degiskenler.isProxySifreKullan)
				{
					myProxy.Credentials = new NetworkCredential(Degiskenler.proxyKullaniciAdi, Degiskenler.proxySifre);
				}
				request.Proxy = myProxy;
			}
			request.Method = "POST";
			request.ContentLength = veri.Length;
			request.Accept = "Accept-Encoding: gzip,deflate";
			request.Host = "permil.aegonemeklilik.com.tr";
			request.Headers.Add("Keep-Alive: 300");
			request.ContentType = "application/x-www-form-urlencoded";
			request.Headers.Add ("SOAPAction: \"http://tempuri.org/IPoliceService/PoliceDetail\"");

			var istekAkisi = request.GetRequestStream();

			istekAkisi.Write(veri, 0, veri.Length);
			istekAkisi.Close();

			// GetResponse throws a WebException on an error status; the exception reaches
			// excelOku, which counts that policy in IsHatali.
			var cevap = request.GetResponse();
			var okuyucu = new StreamReader(cevap.GetResponseStream(), Encoding.UTF8);
			using (cevap) return okuyucu.ReadToEnd();
		}
		/// <summary>
		/// Reads the first sheet: a header row, then the policy number in the first column and the
		/// endorsement number in the second. Each policy's detail is fetched and handed to
		/// PoliceIsle; a policy whose detail can't be had counts in IsHatali.
		/// </summary>
		void excelOku(string dosya)
		{
			using (var akis = File.Open(dosya, FileMode.Open, FileAccess.Read))
			using (var okuyucu = ExcelReaderFactory.CreateReader(akis))
			{
				// The first Read skips the header row.
				okuyucu.Read();
				while (okuyucu.Read())
				{
					// Rows with an empty first cell are skipped. An empty second cell gives an
					// empty ZeyilNo, because Convert.ToString turns null into an empty string.
					if (okuyucu.GetValue(0) != null)
					{
						this.policeListesi.Add(new Police() { PoliceNo = Convert.ToString(okuyucu.GetValue(0)), ZeyilNo = Convert.ToString(okuyucu.GetValue(1)) });
						this.IsOkunan++;
					}
				}
			}
			// Details are fetched only after the file is closed, one request per policy in row
			// order. A failed request or a failed deserialisation counts that policy in IsHatali
			// and moves the progress counter, and the loop goes on.
			foreach (var police in this.policeListesi)
			{
				try {
					PoliceIsle(policeTekListeAl(police.PoliceNo, "0", "0", police.ZeyilNo));
				}
				catch {
					this.IsHatali++;
					this.barDurum.Durum++;
				}
			}
		}
		/// <summary>
		/// Turns one detail answer into a PoliceSurrogate. Deserialisation runs before the try, so
		/// malformed XML throws to the caller. Every later failure, such as a missing section, is
		/// caught here and counted in IsHatali. Each policy moves barDurum.Durum exactly once,
		/// whichever way it ends.
		/// </summary>
		void PoliceIsle(string xml)
		{
			TextReader okuyucu = new StringReader(xml);
			XmlSerializer serializer = new XmlSerializer(typeof(Envelope));
			Envelope zarf = (Envelope)serializer.Deserialize(okuyucu);
			PoliceSurrogate police = new PoliceSurrogate();
			try {
				// A policy counts as registered when kontrol holds its policy and endorsement
				// numbers as strings. The condition below holds when kayitli equals isKosullu, so
				// normally only unregistered policies are transferred and with isKosullu only
				// registered ones; the rest raise IsKayitli.
				bool kayitli = this.kontrol.Where(x => x.PoliceNo == zarf.Body.PoliceDetayResponse.PoliceDetayResult.GENEL_BILGILER.POLICE_NO.ToString() && x.ZeyilNo == zarf.Body.PoliceDetayResponse.PoliceDetayResult.GENEL_BILGILER.EKBELGE_NO.ToString()).Count() > 0;
				if ((!kayitli && !this.isKosullu) || (kayitli && this.isKosullu))
				{
					var sonuc = zarf.Body.PoliceDetayResponse.PoliceDetayResult;
					police.PoliceNo = sonuc.GENEL_BILGILER.POLICE_NO.ToString();
					police.ZeyilNo = sonuc.GENEL_BILGILER.EKBELGE_NO.ToString();
					police.YenilemeNo = sonuc.GENEL_BILGILER.YENILEME_NO.ToString();
					police.TanzimTarihi = sonuc.GENEL_BILGILER.TANZIM_TARIH;
					police.BaslangicTarihi = sonuc.GENEL_BILGILER.BASLAMA_TARIH;
					police.BitisTarihi = sonuc.GENEL_BILGILER.BITIS_TARIH;
					police.UrunKodu = sonuc.GENEL_BILGILER.URUN_KOD.ToString();
					police.SirketAdi = bl.bdi(-1666872104);
					police.SirketKodu = "POLICE_TRANSFER";
					police.AcenteNo = this.acentekodu;
					police.SirketID = this.SirketSifre;
					police.KayitTarihi = DateTime.Now;

					// Each party is matched on TARAF_TIPI against two values per role: the first
					// group fills the policyholder fields and the second the insured fields. Both
					// groups write TCVergiNo, so the last matching party in the array sets it.
					foreach (var taraf in sonuc.TARAF_BILGILERI)
					{
						if (taraf.TARAF_TIPI == bl.bdi(-1666849332) || taraf.TARAF_TIPI == bl.bdi(-1666849311))
						{
							// The name splits at the last space: "X Y Z" gives surname "Z" and
							// first name "X Y". A name with no space gives the whole name as first
							// name and an empty surname.
							string adSoyad = taraf.MUSTERI_AD.Trim();
							int bosluk = adSoyad.LastIndexOf(' ') < 0 ? adSoyad.Length : adSoyad.LastIndexOf(' ');
							police.SigortaEttirenSoyadi = adSoyad.Substring(bosluk, adSoyad.Length - bosluk).Trim();
							police.SigortaEttirenAdi = adSoyad.Substring(0, bosluk);
							police.SigortaEttirenAdresi = taraf.ADRES;
							police.TCVergiNo = taraf.TCK_NO.ToString();
							police.SigortaEttirenisTC = taraf.OZEL_TUZEL == bl.bdi(-1666849397);
						}
						else if (taraf.TARAF_TIPI == bl.bdi(-1666849402) || taraf.TARAF_TIPI == bl.bdi(-1666849361))
						{
							string adSoyad = taraf.MUSTERI_AD.Trim();
							int bosluk = adSoyad.LastIndexOf(' ') < 0 ? adSoyad.Length : adSoyad.LastIndexOf(' ');
							police.SigortaliSoyadi = adSoyad.Substring(bosluk, adSoyad.Length - bosluk).Trim();
							police.SigortaliAdi = adSoyad.Substring(0, bosluk);
							police.SigortaliAdres = taraf.ADRES;
							police.TCVergiNo = taraf.TCK_NO.ToString();
							police.isTC = taraf.OZEL_TUZEL == bl.bdi(-1666849397);
						}
					}

					// Month and year come from the issue date.
					police.Ay = police.TanzimTarihi.Month;
					police.Yil = police.TanzimTarihi.Year;
					police.SanalPos = this.SanalPos;
					police.NetPrim = sonuc.GENEL_BILGILER.NET_PRIM;
					police.BrutPrim = sonuc.GENEL_BILGILER.BRUT_PRIM;
					police.Komisyon = sonuc.GENEL_BILGILER.KOMISYON;
					police.NetPrimTL = sonuc.GENEL_BILGILER.NET_PRIM_TL;
					police.BrutPrimTL = sonuc.GENEL_BILGILER.BRUT_PRIM_TL;
					police.KomisyonTL = sonuc.GENEL_BILGILER.KOMISYON_TL;
					// KUR arrives as a byte, so the rate is always a whole number here.
					police.Kur = sonuc.GENEL_BILGILER.KUR;
					// DovizTipi is set for one currency code only and otherwise stays null.
					if (sonuc.GENEL_BILGILER.PARA_BIRIM_KOD == bl.bdi(-1666851382))
					{
						police.DovizTipi = bl.bdi(-1666909093);
					}

					// Every question is checked against every name, and a later question for the
					// same field overwrites an earlier one. The plate comes from two answers: one
					// sets Plaka and another prepends its value, so the prefix survives only when
					// its answer comes after the plate answer.
					foreach (var soru in sonuc.SORU_BILGILERI)
					{
						if (soru.SORU_AD == bl.bdi(-1666849345))
						{
							police.AracMotorNo = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849202))
						{
							police.AracSasiNo = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849197))
						{
							police.Plaka = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849178))
						{
							police.AracMarkasi = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849163))
						{
							police.TipKodu = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849258))
						{
							police.Plaka = soru.DEGER_KOD + police.Plaka;
						}
						if (soru.SORU_AD == bl.bdi(-1666849222))
						{
							police.AracModelYili = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849076))
						{
							police.AracTrafikCikis = soru.DEGER_KOD;
						}
						// The registration answer splits into a two-character code and the six
						// characters after it. An answer shorter than eight characters throws, and
						// the policy counts in IsHatali.
						if (soru.SORU_AD == bl.bdi(-1666849025))
						{
							police.tescilNo = soru.DEGER_KOD.Substring(2, 6);
						}
						if (soru.SORU_AD == bl.bdi(-1666849025))
						{
							police.tescilKod = soru.DEGER_KOD.Substring(0, 2);
						}
						if (soru.SORU_AD == bl.bdi(-1666849112))
						{
							police.AracKullanimTarzi = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666849098))
						{
							police.TrafikTescilTarihi = soru.DEGER_KOD;
						}
						if (soru.SORU_AD == bl.bdi(-1666848937))
						{
							police.AracYolcuSayisi = soru.DEGER_KOD;
						}
					}

					try {
						// The branch is looked up by product name. Without a match only BransNo
						// gets the fixed fallback and Brans stays null; an error in the lookup is
						// ignored and leaves both unset.
						Branslar.Brans brans = Branslar.branslar.Find(b => b.BransAdi == zarf.Body.PoliceDetayResponse.PoliceDetayResult.GENEL_BILGILER.URUN_AD);
						if (brans != null)
						{
							police.Brans = brans.BransAdi;
							police.BransNo = brans.BransNo;
						}
						else
						{
							police.BransNo = 19;
						}
					}
					catch {
					}

					police.Taksit = new List<TaksitlerSurregate>();
					foreach (var taksitBilgi in sonuc.TAKSIT_BILGILERI)
					{
						TaksitlerSurregate taksit = new TaksitlerSurregate();
						// Instalments are numbered from 1 in the order the service lists them.
						taksit.TaksitNo = police.Taksit.Count() + 1;
						taksit.Tarih = Convert.ToDateTime(taksitBilgi.PoliceDetayOdemePlan.TAKSIT_TARIH);
						// With a rate of 1 the instalment takes the policy-currency amount,
						// otherwise the TL amount.
						if (police.Kur == 1)
						{
							taksit.Tutar = taksitBilgi.PoliceDetayOdemePlan.TUTAR;
						}
						else
						{
							taksit.Tutar = taksitBilgi.PoliceDetayOdemePlan.TUTAR_TL;
						}
						taksit.OdenenTutar = decimal.Zero;
						taksit.AlinanTutar = decimal.Zero;
						taksit.SanalPos = police.SanalPos;
						taksit.isPolice = false;
						taksit.isSirket = true;
						police.Taksit.Add(taksit);
					}

					// Pads the plate's leading digits. Only the first two characters are
					// inspected: "6ABC12" has one digit there and becomes "06ABC12", while
					// "34ABC12" has two and is unchanged. A plate shorter than two characters
					// throws inside the try and is left as it is.
					if (!string.IsNullOrEmpty(police.Plaka))
					{
						try {
							string rakamlar = string.Empty;
							string plakaBasi = police.Plaka.Substring(0, 2);
							for (int i = 0; i < plakaBasi.Length; i++)
							{
								char karakter = plakaBasi[i];
								if (char.IsDigit(karakter))
								{
									rakamlar += karakter.ToString();
								}
							}
							if (rakamlar.Length == 1)
							{
								police.Plaka = "0" + police.Plaka;
							}
							else if (rakamlar.Length == 3)
							{
								police.Plaka = police.Plaka.Substring(1);
							}
						}
						catch {
						}
					}
					// SigortaliUnvan joins the insured's first name and surname.
					police.SigortaliUnvan = police.SigortaliAdi + bl.bdi(-1666909117) + police.SigortaliSoyadi;
					police.isPolice = false;
					police.DisAcente = this.isDisAcente;
					// Only policies that reach this point are sent by HavuzaGonder. IsTransfer is
					// the count that the caller waits for IsKaydedilen to reach.
					this.transferListesi.Add(police);
					this.IsTransfer++;
				}
				else
				{
					this.IsKayitli++;
				}
				this.barDurum.Durum++;
			}
			catch {
				this.IsHatali++;
				this.barDurum.Durum++;
			}
		}

		/// <summary>
		/// Root of the SOAP envelope returned by the detail service; XmlSerializer follows Body,
		/// then PoliceDetayResponse in the response namespace, down to PoliceDetayResult.
		/// </summary>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
		[XmlRoot(Namespace = "http://schemas.xmlsoap.org/soap/envelope/", IsNullable = false)]
		public class Envelope
		{

			private EnvelopeBody bodyField;

			/// <remarks/>
			public EnvelopeBody Body
			{
				get
				{
					return this.bodyField;
				}
				set
				{
					this.bodyField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
		public class EnvelopeBody
		{

			private PoliceDetayResponse policeDetayResponseField;

			/// <remarks/>
			[XmlElement(Namespace = "http://tempuri.org/")]
			public PoliceDetayResponse PoliceDetayResponse
			{
				get
				{
					return this.policeDetayResponseField;
				}
				set
				{
					this.policeDetayResponseField = value;
				}
			}
		}
		/// <summary>
		/// Holds one spreadsheet row: the policy and endorsement numbers as read, before any detail
		/// is fetched.
		/// </summary>
		public class Police
		{
			private String policeNoField;
			private String zeyilNoField;
			public string PoliceNo
			{
				get
				{
					return this.policeNoField;
				}
				set
				{
					this.policeNoField = value;
				}
			}
			public string ZeyilNo
			{
				get
				{
					return this.zeyilNoField;
				}
				set
				{
					this.zeyilNoField = value;
				}
			}
		}
		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		[XmlRoot(Namespace = "http://tempuri.org/", IsNullable = false)]
		public class PoliceDetayResponse
		{
			private PoliceDetayResponsePoliceDetayResult policeDetayResultField;

			/// <remarks/>
			public PoliceDetayResponsePoliceDetayResult PoliceDetayResult
			{
				get
				{
					return this.policeDetayResultField;
				}
				set
				{
					this.policeDetayResultField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public class PoliceDetayResponsePoliceDetayResult
		{

			/// <summary>
			/// PoliceIsle reads GENEL_BILGILER, TARAF_BILGILERI, SORU_BILGILERI and
			/// TAKSIT_BILGILERI. An absent array deserialises as null, its foreach then throws, and
			/// the policy counts in IsHatali.
			/// </summary>
			private bool iSLEM_BASARILI_MIField;

			private object hATALARField;

			private object mESAJLARField;

			private PoliceDetayResponsePoliceDetayResultGENEL_BILGILER gENEL_BILGILERField;

			private PoliceDetayResponsePoliceDetayResultPoliceDetayTaraf[] tARAF_BILGILERIField;

			private PoliceDetayResponsePoliceDetayResultPoliceDetaySoru[] sORU_BILGILERIField;

			private PoliceDetayResponsePoliceDetayResultPoliceDetayTeminat[] tEMINAT_BILGILERIField;

			private PoliceDetayResponsePoliceDetayResultTAKSIT_BILGILERI[] tAKSIT_BILGILERIField;

			/// <remarks/>
			public bool ISLEM_BASARILI_MI
			{
				get
				{
					return this.iSLEM_BASARILI_MIField;
				}
				set
				{
					this.iSLEM_BASARILI_MIField = value;
				}
			}

			/// <remarks/>
			public object HATALAR
			{
				get
				{
					return this.hATALARField;
				}
				set
				{
					this.hATALARField = value;
				}
			}

			/// <remarks/>
			public object MESAJLAR
			{
				get
				{
					return this.mESAJLARField;
				}
				set
				{
					this.mESAJLARField = value;
				}
			}

			/// <remarks/>
			public PoliceDetayResponsePoliceDetayResultGENEL_BILGILER GENEL_BILGILER
			{
				get
				{
					return this.gENEL_BILGILERField;
				}
				set
				{
					this.gENEL_BILGILERField = value;
				}
			}

			/// <remarks/>
			[XmlArrayItem("PoliceDetayTaraf", IsNullable = false)]
			public PoliceDetayResponsePoliceDetayResultPoliceDetayTaraf[] TARAF_BILGILERI
			{
				get
				{
					return this.tARAF_BILGILERIField;
				}
				set
				{
					this.tARAF_BILGILERIField = value;
				}
			}

			/// <remarks/>
			[XmlArrayItem("PoliceDetaySoru", IsNullable = false)]
			public PoliceDetayResponsePoliceDetayResultPoliceDetaySoru[] SORU_BILGILERI
			{
				get
				{
					return this.sORU_BILGILERIField;
				}
				set
				{
					this.sORU_BILGILERIField = value;
				}
			}

			/// <remarks/>
			[XmlArrayItem("PoliceDetayTeminat", IsNullable = false)]
			public PoliceDetayResponsePoliceDetayResultPoliceDetayTeminat[] TEMINAT_BILGILERI
			{
				get
				{
					return this.tEMINAT_BILGILERIField;
				}
				set
				{
					this.tEMINAT_BILGILERIField = value;
				}
			}

			/// <remarks/>
			public PoliceDetayResponsePoliceDetayResultTAKSIT_BILGILERI[] TAKSIT_BILGILERI
			{
				get
				{
					return this.tAKSIT_BILGILERIField;
				}
				set
				{
					this.tAKSIT_BILGILERIField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public partial class PoliceDetayResponsePoliceDetayResultGENEL_BILGILER
		{

			/// <summary>
			/// Numbers arrive as unsigned or byte types, which PoliceIsle turns into strings with
			/// ToString. A value outside a field's range, such as an endorsement number above 255,
			/// makes deserialisation fail, and the policy counts in IsHatali.
			/// </summary>
			private uint aCENTE_NOField;

			private string aCENTE_ADField;

			private ushort uRUN_KODField;

			private string uRUN_ADField;

			private byte dURUMField;

			private uint pOLICE_NOField;

			private byte sIRA_NOField;

			private byte yENILEME_NOField;

			private byte eKBELGE_NOField;

			private System.DateTime bASLAMA_TARIHField;

			private System.DateTime bITIS_TARIHField;

			private System.DateTime tANZIM_TARIHField;

			private string pARA_BIRIM_KODField;

			private byte kURField;

			private decimal bRUT_PRIMField;

			private decimal bRUT_PRIM_TLField;

			private decimal nET_PRIMField;

			private decimal nET_PRIM_TLField;

			private decimal kOMISYONField;

			private decimal kOMISYON_TLField;

			private decimal vERGIField;

			private decimal vERGI_TLField;

			private decimal bSMVField;

			private decimal bSMV_TLField;

			private byte ySVField;

			private byte ySV_TLField;

			private byte tHGFField;

			private byte tHGF_TLField;

			private byte gfField;

			private byte gF_TLField;

			/// <remarks/>
			public uint ACENTE_NO
			{
				get
				{
					return this.aCENTE_NOField;
				}
				set
				{
					this.aCENTE_NOField = value;
				}
			}

			/// <remarks/>
			public string ACENTE_AD
			{
				get
				{
					return this.aCENTE_ADField;
				}
				set
				{
					this.aCENTE_ADField = value;
				}
			}

			/// <remarks/>
			public ushort URUN_KOD
			{
				get
				{
					return this.uRUN_KODField;
				}
				set
				{
					this.uRUN_KODField = value;
				}
			}

			/// <remarks/>
			public string URUN_AD
			{
				get
				{
					return this.uRUN_ADField;
				}
				set
				{
					this.uRUN_ADField = value;
				}
			}

			/// <remarks/>
			public byte DURUM
			{
				get
				{
					return this.dURUMField;
				}
				set
				{
					this.dURUMField = value;
				}
			}

			/// <remarks/>
			public uint POLICE_NO
			{
				get
				{
					return this.pOLICE_NOField;
				}
				set
				{
					this.pOLICE_NOField = value;
				}
			}

			/// <remarks/>
			public byte SIRA_NO
			{
				get
				{
					return this.sIRA_NOField;
				}
				set
				{
					this.sIRA_NOField = value;
				}
			}

			/// <remarks/>
			public byte YENILEME_NO
			{
				get
				{
					return this.yENILEME_NOField;
				}
				set
				{
					this.yENILEME_NOField = value;
				}
			}

			/// <remarks/>
			public byte EKBELGE_NO
			{
				get
				{
					return this.eKBELGE_NOField;
				}
				set
				{
					this.eKBELGE_NOField = value;
				}
			}

			/// <remarks/>
			public System.DateTime BASLAMA_TARIH
			{
				get
				{
					return this.bASLAMA_TARIHField;
				}
				set
				{
					this.bASLAMA_TARIHField = value;
				}
			}

			/// <remarks/>
			public System.DateTime BITIS_TARIH
			{
				get
				{
					return this.bITIS_TARIHField;
				}
				set
				{
					this.bITIS_TARIHField = value;
				}
			}

			/// <remarks/>
			public System.DateTime TANZIM_TARIH
			{
				get
				{
					return this.tANZIM_TARIHField;
				}
				set
				{
					this.tANZIM_TARIHField = value;
				}
			}

			/// <remarks/>
			public string PARA_BIRIM_KOD
			{
				get
				{
					return this.pARA_BIRIM_KODField;
				}
				set
				{
					this.pARA_BIRIM_KODField = value;
				}
			}

			/// <remarks/>
			public byte KUR
			{
				get
				{
					return this.kURField;
				}
				set
				{
					this.kURField = value;
				}
			}

			/// <remarks/>
			public decimal BRUT_PRIM
			{
				get
				{
					return this.bRUT_PRIMField;
				}
				set
				{
					this.bRUT_PRIMField = value;
				}
			}

			/// <remarks/>
			public decimal BRUT_PRIM_TL
			{
				get
				{
					return this.bRUT_PRIM_TLField;
				}
				set
				{
					this.bRUT_PRIM_TLField = value;
				}
			}

			/// <remarks/>
			public decimal NET_PRIM
			{
				get
				{
					return this.nET_PRIMField;
				}
				set
				{
					this.nET_PRIMField = value;
				}
			}

			/// <remarks/>
			public decimal NET_PRIM_TL
			{
				get
				{
					return this.nET_PRIM_TLField;
				}
				set
				{
					this.nET_PRIM_TLField = value;
				}
			}

			/// <remarks/>
			public decimal KOMISYON
			{
				get
				{
					return this.kOMISYONField;
				}
				set
				{
					this.kOMISYONField = value;
				}
			}

			/// <remarks/>
			public decimal KOMISYON_TL
			{
				get
				{
					return this.kOMISYON_TLField;
				}
				set
				{
					this.kOMISYON_TLField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public class PoliceDetayResponsePoliceDetayResultPoliceDetayTaraf
		{
			/// <summary>
			/// TARAF_TIPI decides which PoliceSurrogate fields the party fills, and OZEL_TUZEL sets
			/// the matching isTC flag.
			/// </summary>
			private string tARAF_TIPIField;

			private string mUSTERI_ADField;

			private string aDRESField;

			private ulong tCK_NOField;

			private string oZEL_TUZELField;

			/// <remarks/>
			public string TARAF_TIPI
			{
				get
				{
					return this.tARAF_TIPIField;
				}
				set
				{
					this.tARAF_TIPIField = value;
				}
			}

			/// <remarks/>
			public string MUSTERI_AD
			{
				get
				{
					return this.mUSTERI_ADField;
				}
				set
				{
					this.mUSTERI_ADField = value;
				}
			}

			/// <remarks/>
			public string ADRES
			{
				get
				{
					return this.aDRESField;
				}
				set
				{
					this.aDRESField = value;
				}
			}

			/// <remarks/>
			public ulong TCK_NO
			{
				get
				{
					return this.tCK_NOField;
				}
				set
				{
					this.tCK_NOField = value;
				}
			}

			/// <remarks/>
			public string OZEL_TUZEL
			{
				get
				{
					return this.oZEL_TUZELField;
				}
				set
				{
					this.oZEL_TUZELField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public class PoliceDetayResponsePoliceDetayResultPoliceDetaySoru
		{
			/// <summary>
			/// One answer to a policy question; PoliceIsle matches SORU_AD as an exact string and
			/// copies DEGER_KOD.
			/// </summary>
			private string sORU_ADField;

			private string dEGER_KODField;

			/// <remarks/>
			public string SORU_AD
			{
				get
				{
					return this.sORU_ADField;
				}
				set
				{
					this.sORU_ADField = value;
				}
			}

			/// <remarks/>
			public string DEGER_KOD
			{
				get
				{
					return this.dEGER_KODField;
				}
				set
				{
					this.dEGER_KODField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public class PoliceDetayResponsePoliceDetayResultPoliceDetayTeminat
		{		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public class PoliceDetayResponsePoliceDetayResultTAKSIT_BILGILERI
		{
			/// <summary>
			/// Each instalment entry wraps one payment-plan element, whose date and both amounts
			/// PoliceIsle reads.
			/// </summary>
			private PoliceDetayResponsePoliceDetayResultTAKSIT_BILGILERIPoliceDetayOdemePlan policeDetayOdemePlanField;

			/// <remarks/>
			public PoliceDetayResponsePoliceDetayResultTAKSIT_BILGILERIPoliceDetayOdemePlan PoliceDetayOdemePlan
			{
				get
				{
					return this.policeDetayOdemePlanField;
				}
				set
				{
					this.policeDetayOdemePlanField = value;
				}
			}
		}

		/// <remarks/>
		[Serializable()]
		[XmlType(AnonymousType = true, Namespace = "http://tempuri.org/")]
		public class PoliceDetayResponsePoliceDetayResultTAKSIT_BILGILERIPoliceDetayOdemePlan
		{
			/// <summary>
			/// TAKSIT_TARIH is already a DateTime, so Convert.ToDateTime in PoliceIsle returns it
			/// unchanged.
			/// </summary>
			private System.DateTime tAKSIT_TARIHField;

			private decimal tUTARField;

			private decimal tUTAR_TLField;

			/// <remarks/>
			public System.DateTime TAKSIT_TARIH
			{
				get
				{
					return this.tAKSIT_TARIHField;
				}
				set
				{
					this.tAKSIT_TARIHField = value;
				}
			}

			/// <remarks/>
			public decimal TUTAR
			{
				get
				{
					return this.tUTARField;
				}
				set
				{
					this.tUTARField = value;
				}
			}

			/// <remarks/>
			public decimal TUTAR_TL
			{
				get
				{
					return this.tUTAR_TLField;
				}
				set
				{
					this.tUTAR_TLField = value;
				}
			}
		}
	}
}
