/*
 * Forwards AnimStarted to the linked QuestOverviewScreen, ending its setup wait.
 */
using UnityEngine;

public class QuestOverviewScreenAnimHelper : MonoBehaviour
{
    public QuestOverviewScreen _overviewScreen;
    public void AnimStarted()
    {
        _overviewScreen.AnimStarted();
    }
}
