// Replacement for ExcelDataReader.DataSet, which isn't served here: the AsDataSet() extension that
// the transfers call. Every sheet becomes a DataTable of the cells' raw values, the header row
// included as an ordinary row. The reader is reset before and after, so the caller's reader is
// back before the first row of the first sheet when it returns.
using System.Data;

namespace ExcelDataReader
{
    public static class VeriKumesi
    {
        public static DataSet AsDataSet(this IExcelDataReader okuyucu)
        {
            DataSet kume = new DataSet();
            okuyucu.Reset();
            do
            {
                DataTable tablo = new DataTable(okuyucu.Name);
                for (int i = 0; i < okuyucu.FieldCount; i++)
                {
                    tablo.Columns.Add("Column" + i, typeof(object));
                }
                while (okuyucu.Read())
                {
                    object[] degerler = new object[okuyucu.FieldCount];
                    for (int i = 0; i < degerler.Length; i++)
                    {
                        degerler[i] = okuyucu.GetValue(i);
                    }
                    tablo.Rows.Add(degerler);
                }
                kume.Tables.Add(tablo);
            }
            while (okuyucu.NextResult());
            okuyucu.Reset();
            return kume;
        }
    }
}
