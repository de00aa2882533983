// The scenes in build order, each built as Unity's scene file would hold it.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        Host.RegisterScene("Copyright", Copyright);
    }

    /// <summary>Scene 0: the splash, whose cover fades in before the main menu.</summary>
    static void Copyright()
    {
        Build.SavedData();
        GameObject canvas = Build.UI("Canvas").gameObject;
        canvas.Add<Canvas>();
        Build.Object("CopyrightScreen").Add<CopyrightScreenController>(c => c.coverBackground = Build.Image("CoverBackground", canvas.transform, false));
    }
}
