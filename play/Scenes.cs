// The scenes in build order, each built as Unity's scene file would hold it, and the Resources
// prefabs; each scene and each group of prefabs is built in its own file.
using UnityEngine;

public static partial class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Copyright", Copyright);
        RegisterMainMenu();
        RegisterGameScene();
        RegisterTutorial();
        RegisterCredits();
        RegisterWeapons();
        RegisterShields();
        RegisterSkills();
        RegisterStages();
    }

    static partial void RegisterMainMenu();
    static partial void RegisterGameScene();
    static partial void RegisterTutorial();
    static partial void RegisterCredits();
    static partial void RegisterWeapons();
    static partial void RegisterShields();
    static partial void RegisterSkills();
    static partial void RegisterStages();

    /// <summary>Scene 0: the splash, whose cover fades in before the main menu.</summary>
    static void Copyright()
    {
        Build.SavedData();
        Build.Object("PersistentData").Add<PersistentData>();
        GameObject canvas = Build.UI("Canvas");
        canvas.Add<Canvas>();
        Build.Object("CopyrightScreen").Add<CopyrightScreenController>(c => c.coverBackground = Build.Image("CoverBackground", canvas.transform, false));
    }
}
