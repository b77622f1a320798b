namespace TransferLibrary
{
    /// <summary>
    /// Stands for the program's hidden strings. It decodes nothing: each key gives a placeholder
    /// that names it, so a job that needs the real text fails where it reads one.
    /// </summary>
    public static class bl
    {
        public static string bdi(int anahtar)
        {
            return "bl.bdi(" + anahtar + ")";
        }
    }
}
