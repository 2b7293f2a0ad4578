using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area along the lobby strip (its BoxCollider2D) that loads the art of the tiles that come
/// into it. The lobby's secondary trigger only queues the tiles for UILobby's loading queue; the
/// other loads them at once, shows them and keeps UILobby._currentCenteredTheme on the tile
/// nearest its middle. Unless _onlyLoadTiles, a tile that leaves the area is cleared again.
/// Overlap is read from the positions along x, the tile counting as one grid cell wide.
/// </summary>
public class TileLoadingTrigger : MonoBehaviour
{
	/// <summary>
	/// Set while the next pass is the first: it counts the tiles found into
	/// UILobby._initialTilesInLoadingTrigger.
	/// </summary>
	public bool _active = true;
	public bool _onlyLoadTiles;
	public bool _triggerInfiniteScroll;

	private BoxCollider2D _collider;
	private readonly List<UITileNew> _inside = new List<UITileNew>();

	/// <summary>
	/// Fetched when first needed: the lobby sets the width while the trigger may still be
	/// inactive.
	/// </summary>
	private BoxCollider2D Area
	{
		get
		{
			if (_collider == null)
			{
				_collider = GetComponent<BoxCollider2D>();
				if (_collider == null)
				{
					_collider = gameObject.AddComponent<BoxCollider2D>();
				}
			}
			return _collider;
		}
	}

	public void SetWidth(float width)
	{
		Area.size = new Vector2(width, Area.size.y);
	}

	void OnDisable()
	{
		_inside.Clear();
	}

	void LateUpdate()
	{
		UILobby lobby = UILobby.instance;
		if (lobby == null || lobby._tiles == null)
		{
			return;
		}

		bool queueOnly = this == lobby._secondaryLoadingTrigger;
		float centre = transform.position.x + Area.offset.x;
		float reach = Area.size.x * 0.5f + lobby._tilesGrid.cellSize.x * 0.5f;

		for (int i = _inside.Count - 1; i >= 0; i--)
		{
			UITileNew tile = _inside[i];
			if (tile == null)
			{
				_inside.RemoveAt(i);
				continue;
			}

			if (!tile.gameObject.activeInHierarchy || Mathf.Abs(tile._t.position.x - centre) > reach)
			{
				_inside.RemoveAt(i);
				if (!_onlyLoadTiles && !tile._isPromo)
				{
					tile.ClearTile();
				}
			}
		}

		int nearest = -1;
		float nearestDistance = float.MaxValue;
		int themeTiles = 0;
		for (int i = 0; i < lobby._tiles.Count; i++)
		{
			UITileNew tile = lobby._tiles[i];
			if (tile == null || !tile.gameObject.activeInHierarchy)
			{
				continue;
			}

			float distance = Mathf.Abs(tile._t.position.x - centre);
			if (distance > reach)
			{
				continue;
			}

			if (distance < nearestDistance)
			{
				nearest = i;
				nearestDistance = distance;
			}

			if (tile._isPromo)
			{
				continue;
			}

			themeTiles++;
			if (_inside.Contains(tile))
			{
				continue;
			}

			_inside.Add(tile);
			if (queueOnly)
			{
				if (tile.IsCleared)
				{
					tile._addToQueue = true;
				}
			}
			else
			{
				tile.SetVisibleStatus(true);
				tile.SetThemeTileArt();
			}
		}

		if (queueOnly)
		{
			return;
		}

		if (nearest >= 0)
		{
			lobby._currentCenteredTheme = nearest;
		}

		if (_active)
		{
			lobby._initialTilesInLoadingTrigger = themeTiles;
			_active = false;
		}
	}
}
