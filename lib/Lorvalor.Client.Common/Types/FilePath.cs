namespace Lorvalor.Client.Common.Types.Modern
{
    /// <summary>
    /// A full path of a file; converts to and from the path string.
    /// </summary>
    public class FilePath
    {
        public string Path { get; }

        public FilePath(string path)
        {
            Path = path;
        }

        public static implicit operator FilePath(string path)
        {
            return new FilePath(path);
        }

        public static implicit operator string(FilePath filePath)
        {
            return filePath?.Path;
        }
    }
}
