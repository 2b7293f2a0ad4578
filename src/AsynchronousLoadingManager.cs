/*
 * Loads prefabs from Resources and can instantiate them, reporting through a request object and an
 * optional callback. ManageSingleton creates one persistent host object. Awake keeps the first
 * instance and destroys later duplicates. Loading is synchronous inside RequestGameObjectLoad, so
 * the callback has already run and _loading is already false when the request is returned.
 */
using UnityEngine;
using System;

public class AsynchronousLoadingManager : MonoBehaviour {

    public static AsynchronousLoadingManager _instance;

    /// <summary>
    /// AddComponent runs Awake immediately on an active object, so _instance is set before this
    /// method returns.
    /// </summary>
    public static void ManageSingleton() {
        if(_instance == null) {
            GameObject newGo = new GameObject("_AsynchronousLoadingManager");
            newGo.AddComponent<AsynchronousLoadingManager>();
            DontDestroyOnLoad(newGo);
        }
    }

    void Awake() {
        if(_instance == null) {
            _instance = this;
        } else if(_instance != this) {
            Destroy(this.gameObject);
        }
    }

    public GameObjectLoadingRequest RequestGameObjectLoad(string resourceName, bool instantiateOnCompletion = true, Action<GameObject> callback = null, Func<UnityEngine.Object, bool> instantiateCheck = null,
        bool ignoreLock = false) {

        GameObjectLoadingRequest newRequest = new GameObjectLoadingRequest(resourceName, instantiateOnCompletion, callback, instantiateCheck, ignoreLock);
        LoadingNonAsync(newRequest);
        return newRequest;
    }

    public void StopGameObjectLoad(GameObjectLoadingRequest request) {
    }

    void LoadingNonAsync(GameObjectLoadingRequest request)
    {
        UnityEngine.Object asset = Resources.Load(request._path);
        FinishLoadingObject(asset, request);
    }

    /// <summary>
    /// A null asset runs no callback and only clears the flag. When instantiating, the check can
    /// veto creation, in which case the callback still runs but receives null. Without
    /// instantiation, the loaded asset itself is cast and passed on.
    /// </summary>
    private void FinishLoadingObject(UnityEngine.Object asset, GameObjectLoadingRequest request) {
        if(asset != null) {
            if(request._instantiateOnCompletion) {
                GameObject tempGO = null;
                if(request._instantiateCheck == null || request._instantiateCheck(asset)) {
                    tempGO = Instantiate(asset) as GameObject;
                }

                if(request._callback != null) {
                    request._callback(tempGO);
                }
            } else {
                if(request._callback != null) {
                    request._callback((GameObject)asset);
                }
            }
        }

        // Cleared on every path, so callers polling _loading stop waiting.
        request._loading = false;
    }
}

/// <summary>
/// Carries the path, the options and the _loading flag, which starts true. The constructor leaves
/// _resourceRequest null and _coroutine unset.
/// </summary>
public class GameObjectLoadingRequest {
    public string _path = string.Empty;
    public ResourceRequest _resourceRequest = null;
    public bool _loading = true;
    public bool _instantiateOnCompletion = false;
    public Action<GameObject> _callback = null;
    public Coroutine _coroutine = null;
    public Func<UnityEngine.Object, bool> _instantiateCheck = null;
    public bool _ignoreLock;

    public GameObjectLoadingRequest(string path, bool instantiateOnCompletion, Action<GameObject> callback = null, Func<UnityEngine.Object, bool> instantiateCheck = null, bool ignoreLock = false) {
        _path = path;
        _resourceRequest = null;
        _callback = callback;
        _instantiateOnCompletion = instantiateOnCompletion;
        _instantiateCheck = instantiateCheck;
        _ignoreLock = ignoreLock;
    }
}
