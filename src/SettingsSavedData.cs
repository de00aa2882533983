/*
 * Stores music and effects volumes plus tutorial and alpha flags behind plain get/set properties
 * with no range checks.
 */
using System;

[Serializable]
public class SettingsSavedData {
    /// <summary>
    /// Both volumes start at 100 on a new object. BinaryFormatter does not run field initializers
    /// when reading, so loaded values come only from the file.
    /// </summary>
    int musicVolume = 100;
    int fxVolume = 100;
    bool tutorialDone;
    bool menuTutorialDone;
    bool alphaExpired;

    public SettingsSavedData() {
    }

    public int MusicVolume {
        get {
            return musicVolume;
        }

        set {
            musicVolume = value;
        }
    }

    public int FxVolume {
        get {
            return fxVolume;
        }

        set {
            fxVolume = value;
        }
    }

    public bool TutorialDone {
        get {
            return tutorialDone;
        }

        set {
            tutorialDone = value;
        }
    }

    public bool MenuTutorialDone {
        get {
            return menuTutorialDone;
        }

        set {
            menuTutorialDone = value;
        }
    }

    public bool AlphaExpired {
        get {
            return alphaExpired;
        }

        set {
            alphaExpired = value;
        }
    }
}
