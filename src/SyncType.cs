using System;

/// <summary>
/// Which side a prize is applied to: the model (balances, save), the view (spews, texts), or both.
/// Tested as flags, e.g. (syncType &amp; SyncType.View) != 0.
/// </summary>
[Flags]
public enum SyncType
{
	Model = 1,
	View = 2,
	ModelView = Model | View
}
