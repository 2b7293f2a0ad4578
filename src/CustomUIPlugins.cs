/*
 * Instantiates the configured UI plugins into their slots, picking the tablet prefab when the
 * tablet slot machine is in use and falling back to the regular one. Each instance gets a
 * before-plug handler that unplugs whatever currently fills its slot and hides the slot's default
 * object when that was the occupant. UnPlug reverses this by destroying the instances and
 * re-plugging each slot's default. Plugging happens on Awake and unplugging on destroy unless
 * either setting is off.
 */
using FC;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Use to plug in custom UI plugins.
/// </summary>
public class CustomUIPlugins : MonoBehaviour
{
    [SerializeField]
    private PluginEntry[] _plugins;

    [SerializeField]
    private PluginEntry[] _alternatePlugins;

    [SerializeField]
    private bool _checkExperimentForAlternate;

    [SerializeField]
    private bool _plugOnAwake = true;

    [SerializeField]
    private bool _unPlugOnDestroy = true;

    public bool _initialized { get; private set; }

    public List<UIPlugin> _instances { get; private set; }

    private void Awake()
    {
        if (_plugOnAwake)
        {
            Plug();
        }
    }

    private void OnDestroy()
    {
        // Skipped while the application quits, because the default objects that UnPlug reactivates
        // may already be torn down, and when nothing was ever plugged.
        if (_unPlugOnDestroy && !_quitting && _initialized)
        {
            UnPlug();
        }
    }

    private bool _quitting;

    private void OnApplicationQuit()
    {
        _quitting = true;
    }

    public void Plug()
    {
        // Set before the loop; OnDestroy relies on it to skip UnPlug when Plug never ran, since
        // _instances would be null then.
        _initialized = true;
        _instances = new List<UIPlugin>();

        foreach (PluginEntry plugin in _plugins)
        {
            // An entry without a tablet prefab uses its regular prefab on tablets as well.
            UIPlugin plug = GameLoadingManager._tabletSlotMachine ? plugin._pluginTablet : plugin._plugin;

            if (plug == null)
            {
                plug = plugin._plugin;
            }

            UIPlugin pluginInstance = Instantiate(plug);

            // Subscribed before Plug so the handler fires during this very call and can clear the
            // slot first.
            pluginInstance.OnBeforePlugTrigger += (slot) =>
            {
                if (slot._active != null)
                {
                    // If we're removing the "default" slot game object, it is
                    // deactivated after removal.

                    bool deactivateDefault = false;

                    if (slot._active == slot._default)
                    {
                        deactivateDefault = true;
                    }

                    slot._active.UnPlug();

                    if (deactivateDefault)
                    {
                        slot._default.gameObject.SetActive(false);
                    }
                }
            };

            pluginInstance.Plug();

            _instances.Add(pluginInstance);
        }
    }

    public void UnPlug()
    {
        foreach (UIPlugin instance in _instances)
        {
            // The slot is read before UnPlug and Destroy so its default can still be restored
            // afterwards.
            var slot = instance._slot;

            instance.UnPlug();

            Destroy(instance.gameObject);

            // Slots without a default are simply left empty.
            if (slot._default != null)
            {
                slot._default.gameObject.SetActive(true);
                slot._default.Plug();
            }
        }

        // Clearing lets a later Plug start from an empty list.
        _instances.Clear();
    }

    [System.Serializable]
    public class PluginEntry
    {
        public UIPlugin _plugin;
        public UIPlugin _pluginTablet;
    }
}
