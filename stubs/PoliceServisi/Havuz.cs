// Replacement for the agency's policy pool, the WCF service PoliceService, which can't be had
// here. It hosts the library's own IPoliceService contract over basicHttpBinding with ServiceHost
// and keeps the pool in memory: HavuzEkleSP adds each policy that the pool doesn't hold yet (same
// PoliceNo, ZeyilNo and YenilemeNo) and PoliceLogEkle keeps the log entry. It prints a line for
// each policy it takes or refuses and for each log entry.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.Threading;
using TransferLibrary.ServicePolice;

namespace PoliceServisi
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class Havuz : IPoliceService
    {
        public readonly List<PoliceSurrogate> policeler = new List<PoliceSurrogate>();
        public readonly List<PoliceLogSurregate> loglar = new List<PoliceLogSurregate>();

        /// <summary>
        /// Returns every policy sent: an added one with isTransfer set and EskiZeyil its pool
        /// number, one the pool already holds with isHata set.
        /// </summary>
        public List<PoliceSurrogate> HavuzEkleSP(string perKullanici, string perSifre, List<PoliceSurrogate> gelenler)
        {
            lock (policeler)
            {
                foreach (PoliceSurrogate police in gelenler)
                {
                    if (policeler.Exists(x => x.PoliceNo == police.PoliceNo && x.ZeyilNo == police.ZeyilNo && x.YenilemeNo == police.YenilemeNo))
                    {
                        police.isHata = true;
                        Console.WriteLine("Reddedildi: {0} zeyil {1} yenileme {2} havuzda var", police.PoliceNo, police.ZeyilNo, police.YenilemeNo);
                    }
                    else
                    {
                        policeler.Add(police);
                        police.isTransfer = true;
                        police.EskiZeyil = policeler.Count;
                        Console.WriteLine("Eklendi: {0} zeyil {1} yenileme {2}, havuz no {3}", police.PoliceNo, police.ZeyilNo, police.YenilemeNo, police.EskiZeyil);
                    }
                }
            }
            return gelenler;
        }

        public void PoliceLogEkle(string perKullanici, string perSifre, PoliceLogSurregate log)
        {
            lock (loglar)
            {
                loglar.Add(log);
            }
            Console.WriteLine("Log: {0} {1} {2} {3}", log.TabloAdi, log.FormAdi, log.LogAciklama, log.LogTanim);
        }

        public static ServiceHost Baslat(Havuz havuz, string adres)
        {
            ServiceHost host = new ServiceHost(havuz, new Uri(adres));
            host.AddServiceEndpoint(typeof(IPoliceService), new BasicHttpBinding() { MaxReceivedMessageSize = int.MaxValue }, string.Empty);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string adres = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["HavuzAdresi"];
            Baslat(new Havuz(), adres);
            Console.WriteLine("Poliçe havuzu çalışıyor: " + adres);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
