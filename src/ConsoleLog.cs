using System;
using UnityEngine;

/// <summary>
/// The in-game log console. One lives in the scene from start; Brain waits for it before the game
/// counts as fully loaded.
/// </summary>
public class ConsoleLog : MonoBehaviour
{
	public static ConsoleLog instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Clear()
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Sends the log so far to the server, saying so on screen when showConfirmation.
	/// </summary>
	public void SendLogDump(bool showConfirmation, RemoteSaves.LogDumpType type = RemoteSaves.LogDumpType.GenericError)
	{
		RemoteSaves.instance.UploadLogDump(FC.Debug.GetLastLog(), type);
		if (showConfirmation)
		{
			Brain.instance.ShowGenericInfoMessage("The log was sent.");
		}
	}
}
