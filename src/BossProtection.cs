/*
 * Keeps one shared shell life that the child cubes report their hits into. Each time life falls
 * past a quarter threshold, the cube that was hit starts dying. Once life is used up, every child
 * that is still active dies and the final stage is told the level is complete.
 */
using UnityEngine;

public class BossProtection: MonoBehaviour
{
    public int initLife;
    public FinalStage finalStage;
    
    private int cubesDead; 
    private int life;
    private SoundFXController fxController;

    private void Awake()
    {
        fxController = GetComponent<SoundFXController>();
    }

    private void OnEnable()
    {
        cubesDead = 0;
        life = initLife;
    }

    public void doDamage(int damage, BossProtectionCube cube)
    {  
        life -= damage;
        fxController.playClip("finalBoss_hitShell");
        // With initLife 100 the thresholds are 75, 50 and 25. Because of the else-if chain, one
        // hit can drop at most one cube: a hit from 80 down to 10 removes only the cube that was
        // hit. The life <= 0 branch is reached only after three cubes have dropped.
        if (cubesDead == 0 && life < initLife * 0.75f){
            cubesDead++;
            cube.die();
        }else if (cubesDead == 1 && life < initLife * 0.5f){
            cubesDead++;
            cube.die();
        }else if (cubesDead == 2 && life < initLife * 0.25f){
            cubesDead++;
            cube.die();
        }else if (life <= 0)
        {
            for (int i = 0, size = transform.childCount; i < size; i++)
            {
                Transform t = transform.GetChild(i);
                if (t.gameObject.activeSelf)
                {
                    t.GetComponent<BossProtectionCube>().die();
                }
            }
            fxController.playClip("finalBoss_breakShell");
            finalStage.LevelBComplete();
        }
    }
    
}
