// CreditsScene: a touch or a click fades out and loads MainMenu.
using UnityEngine;

public static partial class Scenes
{
    static partial void RegisterCredits() { Host.RegisterScene("CreditsScene", Credits); }

    static void Credits()
    {
        Build.SavedData();
        GameObject canvas = Build.UI("Canvas");
        canvas.Add<Canvas>();
        Build.Object("CreditsScene").Add<CreditsSceneUIController>(c => c.coverBackground = Build.Image("CoverBackground", canvas.transform, false));
    }
}
