// Stand-in for UnityEngine's QualitySettings (Unity engine is not part of this project): the chosen
// quality level, kept; there is no renderer for it to change.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        static int s_Level;

        public static int GetQualityLevel()
        {
            return s_Level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            s_Level = index;
        }
    }
}
