/*
 * Draws two debug buttons in the top-left corner, each a tenth of the screen wide and tall, that
 * cycle through the "Victims" metadata names and publish the picks in the static
 * currentForceVictim and nextForceVictim strings.
 */
using UnityEngine;

public class ForceVictimDebug : MonoBehaviour
{
	public static string currentForceVictim = string.Empty;
	public static string nextForceVictim = string.Empty;
	int currentVictimIndex = 0;
	int nextVictimIndex = 0;
	
	void OnGUI()
	{
		if(VictimMetaData.vmdInstance == null)
		{
			VictimMetaData.vmdInstance = Resources.Load<VictimMetaData>("Victims");
		}
		
		if(VictimMetaData.vmdInstance == null)
		{
			Debug.Log("Unable to load Victim Meta Data");
			return;
		}

		Rect buttonRect = new Rect(0,0,Screen.width*.1f, Screen.height*.1f);

		if(GUI.Button(buttonRect, currentForceVictim))
		{	
			// The index advances before use and wraps to 0, so the first click picks the second
			// name; labels stay empty until clicked.
			currentVictimIndex ++;
			
			if(currentVictimIndex >= VictimMetaData.vmdInstance.victimNames.Length)
			{
				currentVictimIndex = 0;
			}
			
			currentForceVictim = VictimMetaData.vmdInstance.victimNames[currentVictimIndex];
		}

		buttonRect.x += buttonRect.width;

		if(GUI.Button(buttonRect, nextForceVictim))
		{	
			nextVictimIndex ++;
			
			if(nextVictimIndex >= VictimMetaData.vmdInstance.victimNames.Length)
			{
				nextVictimIndex = 0;
			}
			
			nextForceVictim = VictimMetaData.vmdInstance.victimNames[nextVictimIndex];
		}
	}
}
