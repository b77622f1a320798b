namespace TBLibrary
{
    public class CookieBilgisi
    {
    }

    public static class Uzantilar
    {
        /// <summary>
        /// The number's text cut to the given count of decimals after its last '.' or ','; a
        /// text with no separator or fewer decimals is returned as it is.
        /// </summary>
        public static string SubFix(this string metin, string deger, int basamak)
        {
            int ayirac = deger.LastIndexOfAny(new[] { '.', ',' });
            return ayirac < 0 || deger.Length - ayirac - 1 <= basamak ? deger : deger.Substring(0, ayirac + 1 + basamak);
        }
    }
}
