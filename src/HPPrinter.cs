/*
 * Hit target that only logs: on each hit it writes the object's HP, computed as MaxHP times HP,
 * and the damage, doing nothing without an HPController.
 */
using UnityEngine;

public class HPPrinter : MonoBehaviour, IHitTarget
{
	private	HPController		hpController;

	void Start () 
	{
		hpController = gameObject.GetComponent<HPController>();
	}

	void Update () 
	{
	
	}

	public void	onHit( int _damge, CreatHitFloatTextController.FloatTextType type )
	{
		if( hpController == null )
		{
			return;
		}

		float camaxHP = hpController.MaxHP;
		float camHP = camaxHP*hpController.HP;
		Debug.Log( gameObject.name + " HP : " + camHP );
		Debug.Log("Hit " + gameObject.name + " : " + _damge );
	}

}
