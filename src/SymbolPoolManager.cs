using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The art of the symbols on the reels, made from the theme's symbols and reused: a reel symbol
/// takes the art of its symbol when it is given one and gives it back when cleared.
/// </summary>
public static class SymbolPoolManager
{
    static readonly Dictionary<string, Stack<GameObject>> _pools = new Dictionary<string, Stack<GameObject>>();
    static Transform _root;

    /// <summary>
    /// An animated art goes back to the pool.
    /// </summary>
    public static event System.Action<SymbolAnimation> OnReturnToPool;

    /// <summary>
    /// The symbol's art (its still art, else its animation) under the parent, named after the
    /// symbol; null for a symbol without art.
    /// </summary>
    public static GameObject Get(Symbol symbol, Transform parent)
    {
        Component source = symbol._symbolStatic != null ? (Component)symbol._symbolStatic : symbol._symbolAnimation;
        if (source == null)
        {
            return null;
        }

        GameObject art = null;
        Stack<GameObject> pool = Pool(symbol._value.ToString());
        while (art == null && pool.Count > 0)
        {
            art = pool.Pop();
        }
        if (art == null)
        {
            art = Object.Instantiate(source.gameObject);
            art.name = symbol._value.ToString();
        }
        art.transform.SetParent(parent, false);
        art.transform.localPosition = Vector3.zero;
        art.SetActive(true);
        return art;
    }

    /// <summary>
    /// Puts the art away, hidden, for the next symbol of its kind.
    /// </summary>
    public static void Return(GameObject art)
    {
        if (art == null)
        {
            return;
        }
        if (_root == null)
        {
            GameObject root = new GameObject("SymbolPool");
            root.SetActive(false);
            Object.DontDestroyOnLoad(root);
            _root = root.transform;
        }

        art.transform.SetParent(_root, false);
        Pool(art.name).Push(art);
        SymbolAnimation animation = art.GetComponent<SymbolAnimation>();
        if (animation != null && OnReturnToPool != null)
        {
            OnReturnToPool(animation);
        }
    }

    static Stack<GameObject> Pool(string name)
    {
        Stack<GameObject> pool;
        if (!_pools.TryGetValue(name, out pool))
        {
            pool = _pools[name] = new Stack<GameObject>();
        }
        return pool;
    }

    /// <summary>
    /// Destroys the art put away, as the machine is left.
    /// </summary>
    public static void DestroyPools()
    {
        _pools.Clear();
        if (_root != null)
        {
            Object.Destroy(_root.gameObject);
            _root = null;
        }
    }
}
