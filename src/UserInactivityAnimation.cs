/*
 * Turns an effect on after _startDelay seconds without mouse button 0 held down, and turns it off
 * again the moment the button is pressed.
 */
using UnityEngine;

public class UserInactivityAnimation : MonoBehaviour
{
    [SerializeField] private GameObject _fx;
    [SerializeField] private float _startDelay = 5;

    private float _timer;
    private bool _active;

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            _timer = 0;
            if (_active)
            {
                _active = false;
                _fx.SetActive(false);
            }
        }

        // Unscaled time keeps counting while Time.timeScale is zero.
        _timer += Time.unscaledDeltaTime;
        if (_timer >= _startDelay && !_active)
        {
            _fx.SetActive(true);
            _active = true;
        }
    }
}
