/*
 * Holds one tuning rule for forced spin outcomes: IsValid gates it by respin count, bet range and
 * a random roll, and Activate hands the rule's influence, respin count and segment to the
 * machine's symbol collection model.
 */
using UnityEngine;

public class DynamicTuning
{
    public string _segmentName;
    public float _percentChanceToTrigger;
    public bool _positiveInfluence = false;
    public int _numRespins = 0;
    public float _minBet;
    public float _maxBet;
    
    public DynamicTuning()
	{
    }
    
    //Confirms this object has the correct information to continue
    public bool IsValid(double betAmount)
    {
    	if (_numRespins <= 0)
    		return false;
    	
    	if(_minBet > 0 && betAmount < _minBet)
    		return false;
    	
    	if (_maxBet > 0 && betAmount > _maxBet)
    		return false;
    	
    	float wantedChance = (float)Brain.instance._secureRnd.Range(1,1000)/1000;
    	if (wantedChance > _percentChanceToTrigger ) 
    	{
    		return false;
    	}
    	
    	return true;
    }
    
    public void Activate()
    {
    	SymbolCollectionManagerModel scmm = Brain.instance._slotMachineModel._symbolCollectionManagerModel;
    	scmm.ForceOdds(_positiveInfluence,_numRespins,_segmentName);
    }
    
    public override string ToString ()
    {
    	return string.Format ("Segment name: {0}, Percent chance: {1}, Positive? {2}, Num respins: {3}, Valid Bet Range: {4}-{5}", _segmentName, _percentChanceToTrigger, _positiveInfluence, _numRespins, _minBet, _maxBet);
    }
}
