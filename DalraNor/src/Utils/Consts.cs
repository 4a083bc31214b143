namespace DalraNor.Utils
{
    /// <summary>
    /// Fixed names the add-in looks for in the host.
    /// </summary>
    public static class Consts
    {
        // ProgId of the COM add-in whose presence makes insertPageHack add a blank presentation
        public const string MongoExeProgId = "MongoExe.AddIn";
    }
}
