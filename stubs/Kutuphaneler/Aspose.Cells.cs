// Replacement for Aspose.Cells, which needs a paid licence: only the two members the transfers
// call. Workbook(path) reads the first sheet of a spreadsheet through ExcelDataReader, and
// Save(path) writes it as a JSON array of objects keyed by its header row, through Newtonsoft.Json.
// Each value is written as the cell's text in the current culture, and an empty cell as null.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using ExcelDataReader;
using Newtonsoft.Json;

namespace Aspose.Cells
{
    public class Workbook
    {
        private readonly DataTable sayfa;

        public Workbook(string dosyaYolu)
        {
            using (FileStream akis = File.Open(dosyaYolu, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader okuyucu = ExcelReaderFactory.CreateReader(akis))
            {
                sayfa = okuyucu.AsDataSet().Tables[0];
            }
        }

        public void Save(string dosyaYolu)
        {
            List<Dictionary<string, string>> satirlar = new List<Dictionary<string, string>>();
            for (int i = 1; i < sayfa.Rows.Count; i++)
            {
                Dictionary<string, string> satir = new Dictionary<string, string>();
                for (int j = 0; j < sayfa.Columns.Count; j++)
                {
                    object deger = sayfa.Rows[i][j];
                    satir[Convert.ToString(sayfa.Rows[0][j])] = deger is DBNull ? null : Convert.ToString(deger);
                }
                satirlar.Add(satir);
            }
            File.WriteAllText(dosyaYolu, JsonConvert.SerializeObject(satirlar, Formatting.Indented), Encoding.UTF8);
        }
    }
}
