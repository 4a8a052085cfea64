// Stand-in for the game's NDAssertFileUtil file access library.
using System.IO;

namespace NDAssertFileUtil
{
    public static class GamePath
    {
        public static string ABRoot;
    }

    public class CrossFileUtil
    {
        private static readonly CrossFileUtil Instance = new CrossFileUtil();

        public static CrossFileUtil GetInstance()
        {
            return Instance;
        }

        public bool Exits(string path)
        {
            return File.Exists(path);
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
