namespace tbar
{
    /// <summary>
    /// Progress of a transfer: each step of the read and the save adds to Durum.
    /// </summary>
    public class BarDurum
    {
        public int Durum;
    }
}
