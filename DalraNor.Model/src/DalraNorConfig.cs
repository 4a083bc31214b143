namespace DalraNor.Model
{
    /// <summary>
    /// Where the toolbar icons lie under the application base directory, and their file type.
    /// </summary>
    public static class DalraNorConfig
    {
        public const string ContentFolderName = "Content";
        public const string IconFolderName = "icon";
        public const string IconExtension = ".png";
    }
}
