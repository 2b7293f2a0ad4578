// Stand-in for HOTween's TweenParms (HOTween is not part of this project).
using System.Collections.Generic;

namespace Holoville.HOTween
{
    /// <summary>The properties a tween moves: the name of a field or property and its value.</summary>
    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();

        public TweenParms Prop(string p_propName, object p_endVal)
        {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endVal));
            return this;
        }
    }
}
