/*
 * Prints the Messenger event table once, when this component awakes.
 */
using UnityEngine;

public class PrintContentsOfMessenger : MonoBehaviour
{	
	void Awake ()
	{
		Messenger.PrintEventTable();	
	}
}
