using System.Collections.Generic;

namespace ZalreLia.Utilities
{
    /// <summary>
    /// Base of the cloud preferences; the game's own subclass sets the shared instance.
    /// </summary>
    public abstract class PluginsCloudPref
    {
        public static PluginsCloudPref instance;

        protected abstract void SyncDataWithCloudPref(Dictionary<string, object> cloudDataDict);
    }
}
