/*
 * Owns the post-spin sequence. It gathers every FlowMechanics child, sorts them by executionOrder
 * and initializes them one frame after Start. After each reel stop it runs them in that order,
 * each coroutine finishing before the next begins. Under the gameplay simulator only mechanics
 * marked _runDuringBankroll are started, and they are not awaited. Lookups by type or type name
 * search the same sorted list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SlotMachineFlow : MonoBehaviour, IRequireSlotMachine
{
	// dependencies
	public SlotMachine _slotMachine { get; set; }
	
	public float _flowStartTime { get; private set; }
	public float _paylinesStartTime { get; set; }
	public FlowMechanics _activeMechanics { get; private set; }
	
	// private fields
	private List<FlowMechanics> _mechanics;
	
	private void Awake()
	{
		ZENLANIX.Debug.Log("SlotMachineFlow: registered");
		Core.Register(this);
		
		_slotMachine = SlotMachine.instance;
		// Registration with Core and the new-flow flag are set in Awake, before any Start runs.
		_slotMachine._themeConfig._useNewFlow = true;
	}
	
	private IEnumerator Start()
	{
		// make sure all components are initialized
		yield return null;
		InitMechanics();
	}

	private void InitMechanics()
	{
		_mechanics = new List<FlowMechanics>();
		_mechanics.AddRange(GetComponentsInChildren<FlowMechanics>());
		
		// Sorts by ascending executionOrder. Equal values compare as 0, and List.Sort is not
		// stable, so mechanics with equal order may run in either order.
		_mechanics.Sort((m1, m2) => m1.executionOrder > m2.executionOrder ? 1 : m1.executionOrder < m2.executionOrder ? -1 : 0);
		
		foreach (var mechanics in _mechanics)
		{
			mechanics.Init(this);
		}
	}

	private void OnDestroy()
	{
		if (_mechanics != null)
		{
			foreach (var mechanics in _mechanics)
			{
				if (mechanics != null)
				{
					mechanics.Unload();
				}
			}
		}

		Core.Unregister(this);
	}

	public T GetMechanics<T>() where T : FlowMechanics
	{
		// Returns the first match in execution order, or logs and returns null. It is valid only
		// after InitMechanics has filled _mechanics.
		var found = (T)_mechanics.FirstOrDefault(m => m is T);
		
		if (found == null)
		{
			ZENLANIX.Debug.Log("Mechanics not found " + typeof(T));
		}
		
		return found;
	}

	public FlowMechanics GetCustomMechanics(string name)
	{
		// Compares the exact short class name, without namespace, and returns the first match in
		// execution order.
		FlowMechanics found = _mechanics.Find(m => m.GetType().Name == name);

		if (found == null)
		{
			ZENLANIX.Debug.Log("Mechanics not found " + name);
		}

		return found;
	}

	public IEnumerator ReelsHaveStopped()
	{
		_flowStartTime = Time.unscaledTime;
		_slotMachine._triedToSpin = false;
		_slotMachine._isHandlingEndOfSpin = true;
		_slotMachine.ChangeState(SlotMachine.State.HandlingResults);

		// tempucation, will be removed when over&under and anticipation use flow
		_slotMachine.EmitOnBeforeReelsStopped();
		_slotMachine.EmitOnReelsStopped();
		
		// tempucation, will be removed when quests use flow
		_slotMachine.SetLastSummaryAndLastWinSummary();
		_slotMachine.EmitOnAfterSpinResultCalculation();

		// Free spinning counts as done once remaining free spins plus special spins is zero or
		// less, for example 0 plus 0 after the last free spin.
		if (_slotMachine._model._isFreeSpinningOrWonFreeSpins &&
		    _slotMachine._model._numFreeSpins + _slotMachine._model._numSpecialSpins <= 0)
		{
			_slotMachine._doneFreeSpinning = true;
		}

		foreach (var mechanics in _mechanics)
		{
			_activeMechanics = mechanics;
			
			if (mechanics.ShouldRun())
			{
				if (!_slotMachine._gameplaySimulator)
				{
					yield return StartCoroutine(mechanics.ReelsHaveStopped());
				}
				else if (mechanics._runDuringBankroll)
				{
					StartCoroutine(mechanics.ReelsHaveStopped());
				}
			}

			// Cleared after every mechanics, including those whose ShouldRun returned false.
			_activeMechanics = null;
		}
		
		if (!_slotMachine._gameplaySimulator)
		{
			// the next mechanics(e.g. mod selections) need to wait 1 frame to check the win message
			yield return 1;
		}
	}
}
