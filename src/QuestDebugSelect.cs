/*
 * Admin picker for starting any quest. Start builds one button per theme; clicking a theme
 * rebuilds the quest buttons for it, and clicking a quest selects it. StartQuest then hands the
 * selected quest to QuestManager. The toggle button follows the admin UI status callback, and the
 * panel starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestDebugSelect : MonoBehaviour
{
	public Button _toggleButton;
	public Button _buttonPrefab;
	public GameObject _root;
	public Transform _themeRoot;
	public Transform _questRoot;
	public TextBoxProxy _questInfo;

	private Quest[] _quests;
	private Quest _currentQuest;

	void Awake()
	{
		OptionsScreenDebugButtons.AddAdminUiStatusCallback(SetAdminUiActive);
		_root.SetActive(false);
	}

	void Start()
	{
		foreach (var t in GameSettings.instance._themes)
		{
			MakeButton(_themeRoot, t._id);
		}
	}

	void OnDestroy()
    {
		OptionsScreenDebugButtons.RemoveAdminUiStatusCallback(SetAdminUiActive);
    }

    void SetAdminUiActive(bool active)
    {
		_toggleButton.gameObject.SetActive(active);
    }

	void MakeButton(Transform parent, string text)
	{
		// Clones aren't tagged; ButtonClicked tells them apart only by parent and sibling index,
		// so child order must match the theme list and _quests.
		var button = Instantiate<Button>(_buttonPrefab);
		button.transform.SetParent(parent);
		button.GetComponent<TextBoxProxy>().text = text;
		button.onClick.AddListener(() => ButtonClicked(button));
		button.gameObject.SetActive(true);
	}

	void ButtonClicked(Button button)
	{
		var parent = button.transform.parent;

		if(parent == _themeRoot)
		{
			// The sibling index serves as the index into _themes, because theme buttons are
			// created in that order and never removed.
			var themeIndex = button.transform.GetSiblingIndex();

			// Old quest buttons are destroyed from the last child to the first before the new list
			// is built.
			for (int i = _questRoot.childCount - 1; i >= 0; i--)
			{
				Destroy(_questRoot.GetChild(i).gameObject);
			}

			var theme = GameSettings.instance._themes[themeIndex];
			_quests = QuestManager.instance.GetQuestsForTheme(theme._id);

			foreach (var q in _quests)
			{
				MakeButton(_questRoot, string.Format("{0}: {1}", q._level, q.GetInstructionsText(true)));
			}
		}

		if(parent == _questRoot)
		{
			var questIndex = button.transform.GetSiblingIndex();
			// The quest buttons were created in _quests order, so the sibling index picks the
			// matching quest.
			SelectQuest(_quests[questIndex]);
		}
	}

	void SelectQuest(Quest quest)
	{
		_currentQuest = quest;
		_questInfo.text = quest.ToStringNewLine();
	}

	public void StartQuest(bool restart)
	{
		if(_currentQuest != null)
		{
			if (!restart)
			{
				var runningQuest = QuestManager.instance.GetCurrentQuest();
				// Without restart, the new quest takes over the current quest's progress
				// percentage; the empty quest (type None) has none.
				_currentQuest.DebugDeserializeProgress(runningQuest._type == Quest.Type.None ? 0 : runningQuest.GetProgressPercent(false));
			}

			// The level index is set one below the quest level, for example level 5 gives index 4.
			QuestManager.instance.SetLevelIndex(_currentQuest._level - 1);
			QuestManager.instance.StartNewQuest(_currentQuest);
		}
	}

	public void ToggleQuestSelect()
	{
		_root.SetActive(!_root.activeSelf);
	}
}
