/*
 * Turns a text amount into a decimal by reading it with Turkish number formatting, and yields zero
 * when the text cannot be read.
 */
using System.Data.SqlClient;
using System.Globalization;
using ExcelDataReader;


namespace TransferLibrary
{
	/// <summary>
	/// bu sınıf TOrientten bilgilerin alınmasını sağlar
	/// </summary>
	public partial class tOrient
	{
		private decimal primDuzenle(string deger)
		{
			decimal donNum;
			System.Globalization.NumberStyles style = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowTrailingSign | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowThousands | System.Globalization.NumberStyles.AllowCurrencySymbol;
			// Under tr-TR, '.' groups thousands and ',' marks decimals, so "1.234,50" becomes
			// 1234.50.
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("tr-TR");
			// On null or unparsable input, TryParse leaves donNum at 0, which is returned.
			decimal.TryParse(deger, style, culture, out donNum);
			return donNum;
		}


	}
}
