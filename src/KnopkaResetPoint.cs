/*
 * Draws four on-screen buttons. One moves the Player-tagged object to the position and rotation of
 * the nearest ResetPoint-tagged object. The other three are repeat buttons whose held state is
 * written to CarSS fields on each GUI pass. Start caches the player and reset points once.
 */
using UnityEngine;

public class KnopkaResetPoint : MonoBehaviour {

    GameObject player;
    GameObject[] gos;

    /// <summary>
    /// Compares squared distances, which keep the same order as true distances. Index 0 is the
    /// default.
    /// </summary>
    GameObject FindResetPoint() {
        int closest=0;
        float dist=Mathf.Infinity;
        Vector3 position = player.transform.position;
        for (int i = 0; i <gos.Length; i++)
        {
            Vector3 diff=gos[i].transform.position - position;
            float curDistance=diff.sqrMagnitude;
            print("curDistance " + curDistance);
            if (curDistance<dist)
            {
                closest=i;
                dist=curDistance;
             }
        }
        print("closest " +closest);
        return gos[closest];
    }
    
    public Texture texR;
    public Texture texT;
    public Texture texV;
    
    public Texture texN;
    public GUIStyle styleR;
    public GUIStyle styleT;
    public GUIStyle styleV;  // для скорости
    public GUIStyle styleN;
    


    void  OnGUI (){
          
       

        // Draws the button and activates button
        if (GUI.Button(new Rect(500,150,80,80), texR, styleR))
        { 
         print("You enter knopka");
         player.transform.position = FindResetPoint().transform.position;
         player.transform.rotation = FindResetPoint().transform.rotation;
    }
        // RepeatButton is true while held, so each field follows the button's pressed state.
        CarSS.knjmpvj = GUI.RepeatButton(new Rect(500, 250, 80, 80), texT, styleT);
        CarSS.knvervj = GUI.RepeatButton(new Rect(500,350,80,80), texV, styleV);
        CarSS.knnazvj = GUI.RepeatButton(new Rect(400, 350, 80, 80), texN, styleN);
       
    }
    
		
	void Start () {
        player = GameObject.FindWithTag("Player");
        gos=GameObject.FindGameObjectsWithTag("ResetPoint");
	}
	void Update () {
	}
}
