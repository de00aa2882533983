/*
 * Draws short translucent lines from the player toward each on-screen enemy of the current level's
 * spawners. The spawner list is replaced whenever a LevelLoaded notification arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawLineToPlayer : MonoBehaviour {

    public Material lineMaterial;
    private List<Spawner> spawners;

    private Color lineColor;

    void Awake () {

        NotificationCenter.DefaultCenter.AddObserver(this, "LevelLoaded");
        spawners = new List<Spawner> ();
		lineColor = new Color (0.8f, 0.8980392f, 1, 0.27450982f);
    }

    /// <summary>
    /// Adds every object tagged Spawner without clearing the list first.
    /// </summary>
    void searchSpawners () {

        GameObject[] gos = GameObject.FindGameObjectsWithTag ("Spawner");
        for (int i = 0; i < gos.Length; i++) {
            spawners.Add (gos [i].GetComponent<Spawner> ());
        }
    }

    /// <summary>
    /// Drawing here needs a camera on this object; OnDrawGizmos draws the same lines in the editor.
    /// </summary>
    void OnPostRender () {
        if (spawners != null && spawners.Count > 0) {
            drawLines ();
        }
    }

	void OnDrawGizmos(){
		if (spawners != null && spawners.Count > 0) {
			drawLines ();
		}
	}

    void drawLines () {
        
		// Without a material the lines draw with whatever pass is current.
		if (lineMaterial != null) {
			lineMaterial.SetPass(0);
		}
		GL.Begin (GL.LINES);
		GL.Color(lineColor);

		for (int i = 0; i < spawners.Count; i++) {
            for (int j = 0; j < spawners[i].OnScreenEnemys.Count; j++) {
                GL.Vertex(IAGlobalController.getPlayerTransform().position);
                // Each segment covers 15% of the way, e.g. an enemy 20 units away gets a 3-unit
                // line.
                GL.Vertex(Vector3.Lerp(IAGlobalController.getPlayerTransform().position,spawners[i].OnScreenEnemys[j].transform.position,0.15f));
            }
        }

		GL.End ();
    }

    private void LevelLoaded (NotificationCenter.Notification notification) {
        // The sender must be a Level, or the cast throws.
        Level currentLevel = (Level)notification.sender;
        spawners.Clear ();
		spawners.AddRange (currentLevel.Spawners);
    }
}
