/*
 * Keeps track of which child LoopController is current and passes pause, unpause and stop calls on
 * to it. Each setCurrentLoop overload looks for a child by loopID, loopName or associatedStageID.
 * The first match stops the previous loop, at once or with a fade, and asks it to unload its clip
 * data, then becomes current and loads its own clip data. If nothing matches, the current loop
 * stays as it was.
 */
using UnityEngine;

public class MusicCenterController : MonoBehaviour {

	public static MusicCenterController instance;
	private LoopController currentLoop;


	public LoopController CurrentLoop{
		get{
			return currentLoop;
		}
	}

	void Start(){
		// Set in Start, so the field is null during other objects' Awake calls.
		instance = this;
	}
	
	public void setCurrentLoop(int id){
		// Every child's LoopController is read in order, and the search stops at the first match.
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).GetComponent<LoopController>().loopID == id){
				// If the matching loop is already current, it is stopped with its data unloaded
				// and then loaded again.
				if(CurrentLoop != null){
					CurrentLoop.stopAllLoops();
				}
				currentLoop = transform.GetChild(i).GetComponent<LoopController>();
				currentLoop.loadClipsData();
				break;
			}
		}
	}

	public void setCurrentLoop(int id, float fadeOutPreviousLoop){
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).GetComponent<LoopController>().loopID == id){
				if(CurrentLoop != null){
					CurrentLoop.stopAllLoops(fadeOutPreviousLoop);
				}
				currentLoop = transform.GetChild(i).GetComponent<LoopController>();
				currentLoop.loadClipsData();
				break;
			}
		}
	}

	public void setCurrentLoop(string name){
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).GetComponent<LoopController>().loopName == name){
				if(CurrentLoop != null){
					CurrentLoop.stopAllLoops();
				}
				currentLoop = transform.GetChild(i).GetComponent<LoopController>();
				currentLoop.loadClipsData();
				break;
			}
		}
	}

	public void setCurrentLoop(string name, float fadeOutPreviousLoop){
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).GetComponent<LoopController>().loopName == name){
				if(CurrentLoop != null){
					CurrentLoop.stopAllLoops(fadeOutPreviousLoop);
				}
				currentLoop = transform.GetChild(i).GetComponent<LoopController>();
				currentLoop.loadClipsData();
				break;
			}
		}
	}

	public void setCurrentLoop(StageIDEnum stageID){
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).GetComponent<LoopController>().associatedStageID == stageID){
				if(CurrentLoop != null){
					CurrentLoop.stopAllLoops();
				}
				currentLoop = transform.GetChild(i).GetComponent<LoopController>();
				currentLoop.loadClipsData();
				break;
			}
		}
	}

	public void setCurrentLoop(StageIDEnum stageID, float fadeOutPreviousLoop){
		for(int i = 0; i < transform.childCount; i++){
			if(transform.GetChild(i).GetComponent<LoopController>().associatedStageID == stageID){
				if(CurrentLoop != null){
					CurrentLoop.stopAllLoops(fadeOutPreviousLoop);
				}
				currentLoop = transform.GetChild(i).GetComponent<LoopController>();
				currentLoop.loadClipsData();
				break;
			}
		}
	}

	/// <summary>
	/// Same value as the CurrentLoop property.
	/// </summary>
	public LoopController getCurrentLoop(){
		return CurrentLoop;
	}

	/// <summary>
	/// This and the stop calls below do nothing until a loop has been selected.
	/// </summary>
	public void pauseMusic(){
		if(currentLoop != null){
			CurrentLoop.pauseAllLoops();
		}
	}

	public void unpauseMusic(){
		if(currentLoop != null){
			CurrentLoop.unpauseAllLoops();
		}
	}

	public void stopMusic(){
		if(currentLoop != null){
			CurrentLoop.stopAllLoops();
		}
	}

	public void stopMusic(float fadeOutTime){
		if(currentLoop != null){
			CurrentLoop.stopAllLoops(fadeOutTime);
		}
	}
}
