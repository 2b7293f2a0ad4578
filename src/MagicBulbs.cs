/*
 * Animates the MeshRenderers on this object and its children as light bulbs, in edit mode as well
 * as play mode. A coroutine started in OnEnable calls UpdateBulbs every _FXUpdateTime seconds
 * while _Update is true. UpdateBulbs stamps the time, works out how long ago the active bulb last
 * moved, and runs the effect chosen by _BulbFX. Each effect samples gradient for colour and
 * curveAlpha for alpha, then writes the result as _Color through one shared MaterialPropertyBlock.
 * The active bulb moves only through nextBulb, and only while _AnimateBulbs is true.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class MagicBulbs : MonoBehaviour {

	[HideInInspector]
	public float _FXUpdateTime = 1f;
	[HideInInspector]
	public BulbFX _BulbFX;
	[HideInInspector]
	public bool _playInEditMode = true;
	[HideInInspector]
	public bool _AnimateBulbs;
	[HideInInspector]
	public bool _Update;
	[HideInInspector]
	public bool _randomEndBlack;
	[HideInInspector]
	public bool _InvertDirection = true;
	[HideInInspector]
	public Color _matColor = Color.white;
	[HideInInspector]
	public Gradient gradient;
	[HideInInspector]
	public AnimationCurve curveAlpha = AnimationCurve.Linear (0f, 1f, 1f, 1f);
	[HideInInspector]
	public double _SpeedGradientColor = 1f;
	[HideInInspector]
	public double _SpeedCurveAlpha = 1f;
	[HideInInspector]
	public double _SpeedNextBulb = 1f;
	[HideInInspector]
	public int _trails = 2;
	[HideInInspector]
	public int _StartingBulb;
	[HideInInspector]
	public int totalBulbs;
	/// <summary>
	/// Kept so that OnEnable can stop an earlier update loop before it starts a new one.
	/// </summary>
	private Coroutine currentCoroutine;
	private MaterialPropertyBlock _mpb;
	private MeshRenderer[] _allBulbs;
	private int _bulb_active;
	private double _editorTime;
	private double _offsetTime;
	private double _lastAddedBulbTime;
	/// <summary>
	/// Seconds since nextBulb last recorded a move, recomputed at the start of each UpdateBulbs;
	/// effects compare it with _SpeedNextBulb.
	/// </summary>
	private double _ElapsedTimeLastBulb;

    public List<Bulb> _Bulbs;
    public class Bulb
    {
        public GameObject gameObject;
        public Vector3 originalSize;
    }

	public enum BulbFX
	{
		Sequential,
		Trail,
		Random,
		Fill,
		Pulse,
		Plasma,
		RandomColorAll
	};

	void Awake(){
		Initialize ();
	}

	/// <summary>
	/// Called from Awake and Reset. Sizes are read from the current scale, so after changeScale the
	/// scaled size becomes the new original.
	/// </summary>
	private void Initialize(){
		_allBulbs = GetComponentsInChildren<MeshRenderer> ();
		totalBulbs = _allBulbs.Length;
		_mpb = new MaterialPropertyBlock ();
		_bulb_active = 0;

		_Bulbs = new List<Bulb> ();
		for (int i=0; i<totalBulbs; i++) {
			_Bulbs.Add(new Bulb());
			_Bulbs[i].gameObject = _allBulbs[i].gameObject;
			_Bulbs[i].originalSize = _Bulbs[i].gameObject.transform.localScale;
		}

		_bulb_active = _StartingBulb;
	}

	double getTime(){
		return Time.fixedTime;
	}
	
	void UpdateBulbs(){
		_offsetTime = getTime();
		_ElapsedTimeLastBulb = _offsetTime - _lastAddedBulbTime;
		if (_bulb_active > totalBulbs) {
			_bulb_active=0;
		}

		switch(this._BulbFX){
		case BulbFX.Sequential:
			UpdateSequential(); 
			break;
		case BulbFX.Trail:
			UpdateTrail(); 
			break;
		case BulbFX.Random:
			UpdateRandom(); 
			break;
		case BulbFX.Fill:
			UpdateFill(); 
			break;
		case BulbFX.Pulse:
			UpdatePulse(); 
			break;
		case BulbFX.Plasma:
			UpdatePlasmaAll(); 
			break;
		case BulbFX.RandomColorAll:
			UpdateBulbsRandomColorAll(); 
			break;
		}
	}

	void ChangeBulbColor(int indexBulb, Color c){
	}

	void ChangeBulbAlpha(int indexBulb, float alpha){
		_allBulbs [indexBulb].GetPropertyBlock (_mpb);
		Color c = _mpb.GetVector("_Color");
		_mpb.SetColor ("_Color", new Color (c.r, c.g, c.b, alpha));
		_allBulbs [indexBulb].SetPropertyBlock (_mpb);
	}
	
	/// <summary>
	/// Wraps the index, so with 10 bulbs an index of 12 lights bulb 2.
	/// </summary>
	void ChangeBulbColorAlpha(int indexBulb, Color c, float alpha){
		_mpb.SetColor ("_Color", new Color (c.r, c.g, c.b, alpha));
		_allBulbs [indexBulb % totalBulbs].SetPropertyBlock (_mpb);
	}

	public void ChangeBulbFX(BulbFX fx){
		// Reset clears every bulb to transparent black and returns the active bulb to
		// _StartingBulb before the new effect runs.
		Reset ();
		_BulbFX = fx;
	}

	void nextBulb(){
		if (_AnimateBulbs)
			nextBulb (_bulb_active + 1);
	}

	void nextBulb(int i_bulb){
		if (_AnimateBulbs){
			_bulb_active = i_bulb;
			_lastAddedBulbTime = getTime();
		}
	}

	void UpdateSequential(){
		
		float percentColor = GetPercentColor ();
		float percentAlpha = GetPercentAlpha ();

		ChangeColorAll (Color.black);
		ChangeAlphaAll (0f);

		// Spacing between lit bulbs: 12 bulbs and 3 trails give 4, so bulbs active, active+4 and
		// active+8 light up in one shared colour.
		float stepTail = (float)totalBulbs / (float)_trails; // percentagens each bulb in the tail, are on the color gradient

		
		for (int i=0; i<_trails; i++) {
			Color c = gradient.Evaluate(percentColor);
			c.a = c.a * curveAlpha.Evaluate(percentAlpha);
			
			int idx_tail = (int)((i ) * stepTail);	// increment on gradient color
			ChangeBulbColorAlpha((idx_tail+_bulb_active) % totalBulbs, c, c.a);			
		}

		
		if(_ElapsedTimeLastBulb > _SpeedNextBulb)
			nextBulb ();
	}


	void UpdateTrail(){
		// The bulb just behind the active one is the one that left the trail when it advanced.
		int new_i = _bulb_active - 1;
		if(new_i<0) new_i = totalBulbs-1;
		ChangeBulbColorAlpha (new_i, Color.black, 0);  // erase last bulb

		for (int i=0; i<_trails; i++) {

			
			int idx_bulb = (_bulb_active + i) % totalBulbs;
			// Uses integer division: 10 bulbs and 3 trails give positions 0, 0.3 and 0.6 on the
			// gradient and the curve.
			float percentAlpha = (float)((totalBulbs/_trails) * i) / (float)totalBulbs;
			Color new_c = gradient.Evaluate(percentAlpha);
			float new_a = new_c.a * curveAlpha.Evaluate(percentAlpha);
			
			ChangeBulbColorAlpha (idx_bulb, new Color(new_c.r, new_c.g, new_c.b), new_a);
		}

		
		if(_ElapsedTimeLastBulb > _SpeedNextBulb)
			nextBulb ();
	}


	void UpdateRandom(){
		if(_ElapsedTimeLastBulb > _SpeedNextBulb){
			if(_randomEndBlack)
				ChangeBulbColorAlpha(_bulb_active, Color.black, 0f);  // erase last bulb
			nextBulb (Random.Range(0, totalBulbs));
		}

		// Positions are measured in units of the interval between jumps: with _SpeedNextBulb 2 and
		// 1 s elapsed, a speed of 1 gives 0.5. The colour position wraps at 1; the alpha position
		// does not.
		float percentColor = (float)((_ElapsedTimeLastBulb)*_SpeedGradientColor / _SpeedNextBulb) % 1;
		float percentAlpha = (float)((_ElapsedTimeLastBulb)*_SpeedCurveAlpha / _SpeedNextBulb);

		Color c = gradient.Evaluate(percentColor);
		float a = curveAlpha.Evaluate(percentAlpha);
		
		ChangeBulbColorAlpha(_bulb_active, c, a);
	}

	void UpdateFill(){
		_bulb_active = _bulb_active % totalBulbs;
		_allBulbs [_bulb_active % totalBulbs].GetPropertyBlock(_mpb);


		float percentColor = (float)((float)_bulb_active / (float)totalBulbs + (_offsetTime*_SpeedGradientColor)) % 1;
		Color c = gradient.Evaluate(percentColor);

		
		Color cx = _mpb.GetVector("_Color");
		// Acts as a toggle: an unlit bulb is lit and a lit one is cleared. One pass lights the
		// bulbs in turn, and the next pass puts them out.
		float a  = ( cx.a == 0 ) ? curveAlpha.Evaluate(percentColor) : 0;
		
		ChangeBulbColorAlpha(_bulb_active, new Color(c.r, c.g, c.b), a);
		
		if(_ElapsedTimeLastBulb > _SpeedNextBulb){
			nextBulb ();
		}
		
		 cx = _mpb.GetVector("_Color");
	}


	void UpdatePulse(){
		float percentColor = GetPercentColor ();
		float percentAlpha = GetPercentAlpha ();
		
		for (int i = 0; i < totalBulbs; i++) {
			Color c = gradient.Evaluate(percentColor);
			c.a = c.a * curveAlpha.Evaluate(percentAlpha);
			ChangeBulbColorAlpha(i, c, c.a);
		}

	}

	void UpdateBulbsRandomColorAll(){
		// Throttled by its own timestamp below rather than by nextBulb, so it runs even when
		// _AnimateBulbs is false.
		if (_ElapsedTimeLastBulb < _SpeedNextBulb)
			return;

		for (int i = 0; i < totalBulbs; i++) {
			Color c = gradient.Evaluate(Random.Range(0f,1f));
			float percentAlpha = Mathf.Abs( (float)((float)i / (float)totalBulbs  - (_offsetTime*_SpeedCurveAlpha) ) ) % (1);
			c.a = curveAlpha.Evaluate(percentAlpha);
			ChangeBulbColorAlpha(i, c, c.a);
		}
		_lastAddedBulbTime = getTime();
	}



	void UpdatePlasmaAll(){
		for (int i = 0; i < totalBulbs; i++) {
			float percentColor = GetPercentColor (i);
			float percentAlpha = GetPercentAlpha (i);

			Color c = gradient.Evaluate(percentColor);
			c.a = c.a * curveAlpha.Evaluate(percentAlpha);
			ChangeBulbColorAlpha(i, c, c.a);
		}
	}


	public void changeScale(float Scale){
		for (int i=0; i< _Bulbs.Count; i++) {
			// Scales from the captured size, so repeated calls set the scale rather than compound
			// it.
			_Bulbs[i].gameObject.transform.localScale = _Bulbs[i].originalSize * Scale;
		}
	}

	public void ChangeAlphaAll(float alpha){
		foreach (MeshRenderer mr in _allBulbs) {
			// Reads each renderer's block first so that only alpha changes and its colour
			// survives.
			mr.GetPropertyBlock (_mpb);
			Color c = _mpb.GetVector("_Color");
			_mpb.SetColor ("_Color", new Color (c.r, c.g, c.b, alpha));

			mr.SetPropertyBlock (_mpb);
		}
	}


	public void ChangeColorAll(Color color){
		foreach (MeshRenderer mr in _allBulbs) {
			_mpb.SetColor ("_Color", color);
			mr.SetPropertyBlock (_mpb);
		}
	}

	public void Reset(){
		Initialize ();
		ChangeColorAll (new Color (0, 0, 0, 0));
	}

	float GetPercentColor(){
		// Time multiplied by speed, wrapped to 0..1: time 3.25 at speed 1 gives 0.25.
		float percent = (float)(_offsetTime * _SpeedGradientColor) % 1;
		return percent;
	}
	float GetPercentColor(int i_bulb){
		float percent;
		// Inverted case: with 4 bulbs, bulb 1 at time·speed 0.75 gives |0.25 − 0.75| = 0.5. The
		// other branch gives (0.25 + 0.75) % 1 = 0.
		if (_InvertDirection) {
			percent = Mathf.Abs ((float)((float)i_bulb / (float)totalBulbs 
		                     - _offsetTime * _SpeedGradientColor))             
				% 1;			
		} else {
			percent = (float)((float)i_bulb / (float)totalBulbs 
		                             + _offsetTime * _SpeedGradientColor) 
				% 1;			
		}

		return percent;
	}

	float GetPercentAlpha(){
		float percent = (float)(_offsetTime * _SpeedCurveAlpha) % 1;
		return percent;
	}
	float GetPercentAlpha(int i_bulb){
		float percent = (float)((i_bulb / totalBulbs 
		+ _offsetTime * _SpeedCurveAlpha))
		%  1;
		return percent;
	}

	IEnumerator UpdateBulbsCoroutine(){
		while(true){
			// _Update is checked on each pass, so clearing it pauses the effects without ending
			// the loop. The wait re-reads _FXUpdateTime each time.
			if(_Update)
				UpdateBulbs ();
			yield return new WaitForSeconds(_FXUpdateTime);
		}
	}

	void OnEnable(){
		// Disabling only the component leaves its coroutines running, so without this stop each
		// re-enable would add another loop.
		if (currentCoroutine != null)
			StopCoroutine (currentCoroutine);
		currentCoroutine = StartCoroutine(UpdateBulbsCoroutine());
	}
}
