/*
 * Holds one reward chest's definition, parsed from a tab-separated row, and a serializable View
 * that copies those values into text boxes and shows the matching chest object. The constructor is
 * private, so Parse is the only way to build one.
 */
using UnityEngine;
using System;
using ZENLANIX;

public class QuestChestInfo
{
	private QuestChestInfo()
    {
    }

    public int _id { get; private set; }
    public string _name { get; private set; }
    public int _unlockLevel { get; private set; }
    public float _collectTime { get; private set; }
    public int _gemCost { get; private set; }
    public string _coinRewardText { get; private set; }
    public string _extraRewardText { get; private set; }
    public int _gemReward { get; private set; }
    public int _pinataPoints { get; private set; }

    /// <summary>
    /// Fields are read in order: name, collect time, gem cost, unlock level, coin reward text, gem
    /// reward, pinata points and an optional extra reward text. A missing field or a bad number is
    /// caught and logged, and Parse then returns null.
    /// </summary>
    public static QuestChestInfo Parse(string data, int id)
    {
        try
        {
            QuestChestInfo info = new QuestChestInfo();

            // Empty columns are dropped, not kept, so an empty cell shifts every later value one
            // field to the left.
            string[] fields = data.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;

            info._id = id;
            info._name = fields[i++];
            info._collectTime = float.Parse(fields[i++]);
            info._gemCost = int.Parse(fields[i++]);
            info._unlockLevel = int.Parse(fields[i++]);
            info._coinRewardText = fields[i++];
            info._gemReward = int.Parse(fields[i++]);
            info._pinataPoints = int.Parse(fields[i++]);
            // The eighth field is optional; without it _extraRewardText stays null.
            if (i < fields.Length)
            {
                info._extraRewardText = fields[i++];
            }

            return info;
        }
        catch (Exception e)
        {
            ZENLANIX.Debug.LogError("QuestChestInfo: error parsing: " + e.Message);
        }

        return null;
    }

    [Serializable]
	public class View
	{
		public TextBoxProxy _coins;
		public TextBoxProxy _gems;
		public TextBoxProxy _cards;
        public TextBoxProxy _extraText;
        public GameObject[] _chests;

		public void Fill(QuestChestInfo info)
		{
			// Each text box is null-checked, so a view may leave any of them unassigned.
			if (_coins != null)
			{
				_coins.text = info._coinRewardText;
			}
			if (_gems != null)
			{
				_gems.text = info._gemReward.ToString("N0");
			}
			if (_cards != null)
			{
				_cards.text = info._pinataPoints.ToString("N0");
			}
			if (_extraText != null)
			{
				_extraText.text = info._extraRewardText;
			}

            if (_chests != null)
            {
                // Only the chest whose array index equals the info's _id is active: _id 2
                // activates _chests[2], and an id out of range leaves all of them inactive.
                for (int i = 0, count = _chests.Length; i < count; i++)
                {
                    _chests[i].SetActive(i == info._id);
                }
            }
		}
	}
}
