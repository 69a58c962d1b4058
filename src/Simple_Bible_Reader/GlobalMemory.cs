using System.Collections.Generic;

namespace Simple_Bible_Reader
{
    /// <summary>
    /// Settings shared by the program's windows. There is one, reached through getInstance().
    /// </summary>
    public class GlobalMemory
    {
        private static GlobalMemory instance;

        public bool EnablePlugins = false;
        public List<string> PluginsList = new List<string>();

        private GlobalMemory()
        {
        }

        public static GlobalMemory getInstance()
        {
            if (instance == null)
                instance = new GlobalMemory();
            return instance;
        }
    }
}
