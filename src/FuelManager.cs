/*
 * Tracks one fuel counter through a singleton, starting at 100 and raising a FuelChange state
 * event whenever it is lowered or raised.
 */
using UnityEngine;

public class FuelManager : TASingleton<FuelManager> {
	public delegate void OutOfFuelHandler();
	public static event OutOfFuelHandler On_OutOfFuel;
	
	protected static bool created = false;
	
	private int fuel;
	
	private void Awake()
	{
		if( !created )
		{
			created = true;
			fuel = 100;
		}
		else
		{
			Destroy( this.gameObject );
		}
	}

	
	// Bajar vida  -------
	public void LowerFuel(int amount)
	{
		fuel -= amount;
		checkOutOfFuel();
		RaiseEvent();
	}
	
	// Subir vida
	public void RaiseHealth(int amount)
	{
		fuel += amount;
		RaiseEvent();
	}
	
	public void SetLevel(int level)
	{
		fuel = level;
	}
	
	public int GetFuel()
	{
		return fuel;
	}
	

	
	/// <summary>
	/// At 0 or below, fires On_OutOfFuel when GameSettings reports game over; otherwise adds 50
	/// back, so -10 becomes 40.
	/// </summary>
	private void checkOutOfFuel()
	{
		if( fuel <= 0 )
		{
			if(TASingleton<GameSettings>.Instance.IsGameOver())
			{
				On_OutOfFuel();
			}
			else
			{
				fuel = fuel + 50;
			}
		}
	}
	
	public void Init4GameScene()
	{
		
	}
	
	public void Reset()
	{
		fuel = 100;
	}
	
	public void RunAfterRestartGameScene()
	{
		Reset ();
		
	}
	
	public void RaiseEvent()
	{
		TASingleton<StateChangeEventManager>.Instance.RaiseEvent(StateChangeType.FuelChange);
	}
	
	private void OnEnable()
	{
	}
	
	private void OnDisable()
	{
	}
	
	private void OnDestroy()
	{		

	}
}
