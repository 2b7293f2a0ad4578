using UnityEngine;

/// <summary>
/// Runs a lobby card's animations only while the lobby's animation rotation is on this card's
/// slot (_index), so only a few cards animate at a time.
/// </summary>
public class ThemeSelectorCardRotator : MonoBehaviour
{
	public int _index;
	public UITileNew tile;

	private Animator[] _animators = new Animator[0];
	private ParticleSystem[] _particles = new ParticleSystem[0];
	private bool _rotationOn;
	private bool _animating;
	void Awake()
	{
		if (UILobby.instance != null)
		{
			UILobby.instance.OnAnimationIndexChanged += OnAnimationIndexChanged;
		}
	}

	void OnDestroy()
	{
		if (UILobby.instance != null)
		{
			UILobby.instance.OnAnimationIndexChanged -= OnAnimationIndexChanged;
		}
		RemoveFromAnimating();
	}

	/// <summary>
	/// Collects the card's animators and particle systems.
	/// </summary>
	public void FillArrays(GameObject card)
	{
		_animators = card.GetComponentsInChildren<Animator>(true);
		_particles = card.GetComponentsInChildren<ParticleSystem>(true);
	}

	/// <summary>
	/// Starts or stops the card's animations.
	/// </summary>
	public void SetState(bool animating)
	{
		_animating = animating;

		for (int i = 0; i < _animators.Length; i++)
		{
			if (_animators[i] != null)
			{
				_animators[i].enabled = animating;
			}
		}

		for (int i = 0; i < _particles.Length; i++)
		{
			if (_particles[i] == null)
			{
				continue;
			}

			if (animating)
			{
				_particles[i].Play();
			}
			else
			{
				_particles[i].Stop();
			}
		}

		// The lobby moves its rotation on early when no card of the slot is animating.
		if (animating)
		{
			UILobby lobby = UILobby.instance;
			if (lobby != null && lobby._currentlyAnimatingTiles != null && tile != null && !lobby._currentlyAnimatingTiles.Contains(tile))
			{
				lobby._currentlyAnimatingTiles.Add(tile);
			}
		}
		else
		{
			RemoveFromAnimating();
		}
	}

	/// <summary>
	/// Lets the card take part in the rotation, animating at once when its slot is the current
	/// one; off stops it.
	/// </summary>
	public void ToggleRotation(bool on)
	{
		_rotationOn = on;
		SetState(on && UILobby.instance != null && UILobby.instance._currentAnimationRotationIndex == _index);
	}

	void OnAnimationIndexChanged(int index)
	{
		if (_rotationOn)
		{
			SetState(index == _index);
		}
	}

	void RemoveFromAnimating()
	{
		UILobby lobby = UILobby.instance;
		if (lobby != null && lobby._currentlyAnimatingTiles != null && tile != null)
		{
			lobby._currentlyAnimatingTiles.Remove(tile);
		}
	}
}
