/*
 * Cloud-preference subclass whose Initialize sets the inherited static instance to a new
 * ZalreLiaCloudPref, replacing any earlier one.
 */
using System.Collections.Generic;

namespace ZalreLia.Utilities
{
	public class ZalreLiaCloudPref:PluginsCloudPref
	{
            internal static void Initialize()
            {
			instance = new ZalreLiaCloudPref();
            }

	    protected override void SyncDataWithCloudPref(Dictionary<string,object> cloudDataDict)
	    {
		
	    }
	}
}
