namespace Garnevio.Govigedit
{
    public static class GovigeditUtility
    {
        /// <summary>
        /// The map version this uploader reads; maps exported with another version are refused.
        /// </summary>
        public static readonly Version CurrentVersion = new Version(1, 0, 0, "");
    }
}
