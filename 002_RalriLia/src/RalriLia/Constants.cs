namespace RalriLia
{
    /// <summary>
    /// contains all constants
    /// </summary>
    public static class Constants
    {
        public const double timer_interval = 10000; //timer interval count 10 seconds
        public static string server_host = "https://www.tickerdata.example";
    }
}
