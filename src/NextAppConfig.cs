namespace JALTARIO
{
    /// <summary>
    /// The lines of the "next app" card: text, sound, seconds to show, one row each.
    /// </summary>
    public static class NextAppConfig
    {
        public static string[,] Data = new string[0, 3];
    }
}
