/// <summary>
/// The change to the save that records which client version last ran it.
/// </summary>
public static class PersistedDataChangeInfoSetAppVersion
{
	/// <summary>
	/// Stamps the save with this client's version (DataPersister._clientGameVersionOverride when
	/// set, else AppVersion.CURRENT_VERSION).
	/// </summary>
	public static void Commit(PersistedData data)
	{
		int version = DataPersister._clientGameVersionOverride > 0 ? DataPersister._clientGameVersionOverride : AppVersion.CURRENT_VERSION;

		if (data.clientGameVersion != version)
		{
			ZENLANIX.Debug.Log("PersistedDataChangeInfoSetAppVersion: " + data.clientGameVersion + " -> " + version);
			data.clientGameVersion = version;
		}
	}
}
