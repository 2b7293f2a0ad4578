using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The party's seats on screen: a picture slot and name per player (empty seats show "Invite"),
/// the slot positions the banners and spews start from, and the highlight of a winning player.
/// </summary>
public class FakeSocialSlotsPartyView : MonoBehaviour
{
	public RectTransform[] _slots;
	public TextBoxProxy[] _names;

	public FakeSocialSlotsPartyModel _model;

	/// <summary>
	/// The highlight put over a player's slot when they win.
	/// </summary>
	RectTransform _slotRootBanner;

	public void Fill(List<FakeSocialSlotsPartyModel.Player> players)
	{
		for (int i = 0; i < players.Count && i < _slots.Length; i++)
		{
			FillSlot(i, players[i]);
		}
	}

	public void FillSlot(int index, FakeSocialSlotsPartyModel.Player player)
	{
		_names[index].text = player._active ? player._player.name : "Invite";
	}

	public string GetSlotName(int index)
	{
		return _model._players[index]._player.name;
	}

	public Vector3 GetSlotPosition(int index)
	{
		return _slots[index].position;
	}

	public void SetSlotRootBanner(RectTransform slotRootBanner)
	{
		_slotRootBanner = slotRootBanner;
		_slotRootBanner.gameObject.SetActive(false);
	}

	/// <summary>
	/// The highlight comes over the player's slot with a punch and goes after a second.
	/// </summary>
	public void AnimateWin(int index)
	{
		_slotRootBanner.position = _slots[index].position;
		_slotRootBanner.gameObject.SetActive(true);
		_slots[index].DOPunchScale(Vector3.one * 0.2f, 0.5f);
		HelperMethods.CallAfterDelay(() => _slotRootBanner.gameObject.SetActive(false), 1f);
	}
}
