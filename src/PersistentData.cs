/*
 * Keeps a single object alive across scene loads. It reads the level list once and returns a
 * randomly chosen level among those whose Value matches a requested number.
 */
using UnityEngine;
using System.Collections.Generic;

public class PersistentData : MonoBehaviour
{
    #region members

    #region private
    private static PersistentData persistentData;
    #endregion

    #region properties
    public LevelReader.LevelInfoList LevelsInfo { get; private set; }
    #endregion

    #endregion

    #region methods

    #region unity
    void Awake()
    {
        //Singleton que se mantiene entre escenas
        if (persistentData == null)
        {
            persistentData = this;
            DontDestroyOnLoad(gameObject);
            LevelsInfo = LevelReader.Load(LevelReader.LevelXmlPath);
        }
        else if (persistentData != this)
        {
            // A second copy, such as one in a scene loaded later, destroys its own GameObject, so
            // only the first instance and its loaded level list stay.
            Destroy(gameObject);
        }
    }
    #endregion

    //Devuelve un nivel aleatorio entre los que tienen el valor indicado
    public LevelReader.LevelInfoList.LevelInfo getLevel(int level)
    {
        List<LevelReader.LevelInfoList.LevelInfo> levels = LevelsInfo.Levels.FindAll(lvInfo => lvInfo.Value == level);

        if (levels.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so with three matches the index is
            // 0, 1 or 2; with no matches null is returned below.
            return levels[Random.Range(0, levels.Count)];
        }

        return null;
    }
    #endregion
}
