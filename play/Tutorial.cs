// Tutorial: the steps that teach the controls. The persistent objects' copies, the game state and
// info, the pools of the tutorial's enemy, the upgrade it drops and the bomb's explosions, the
// player with its tutorial loadout and its camera, the arena walls, a music centre with no loops,
// the canvas with the info window, the in-game and pause UIs, and the tutorial with its spawner.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void RegisterTutorial() { Host.RegisterScene("Tutorial", Tutorial); }

    static void Tutorial()
    {
        Build.SavedData();
        MissionCenter();
        Build.Object("GameState").Add<GameStateController>();
        Build.Object("GameInfo").Add<GameInfoController>();
        Build.Object("AliveAmmoContainer");
        Build.Object("SoundFXCenter").Add<SoundFXCenter>(s => { s.startAudioSources = 10; s.maxAudioSources = 12; });
        TutorialPools();
        PlayerController player = Player();
        player.isTutorial = true;
        MainCamera(player.transform);
        Walls(player.transform);
        Build.Object("MusicCenter").Add<MusicCenterController>();
        TutorialCanvas(player);

        GameObject tutorial = Build.Object("Tutorial");
        tutorial.Add<Spawner>(s => {
            s.spawnerType = Spawner.SpawnerType.EnemyThreatTracker;
            s.ignoreStageLoot = true;
            s.moneyChance = 0f;
            s.maxEnemysSimultaneous = 3;
            s.minDelayBetweenSpawns = 1f;
            s.maxDelayBetweenSpawns = 2f;
        });
        tutorial.Add<TutorialController>(t => {
            t.player = player;
            t.moveTaskDistance = 20f;
            t.dashTask = 3;
            t.killEnemyTask = 3;
            t.skillTask = 3;
        });
    }

    /// <summary>The pools of the tutorial's enemy, the upgrade it drops and the explosions.</summary>
    static void TutorialPools()
    {
        GameObject pools = Build.Object("PoolsController");
        Pool enemies = Build.Object("EnemyPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 3;
            p.prefabs = new List<Poolable> { ThreatTracker() };
        });
        Pool items = Build.Object("ItemPool", pools.transform).Add<Pool>(p => {
            p.initObjectsAmount = 1;
            p.prefabs = new List<Poolable> { Item<UpgradeObject>("UpgradeObject", PoolableEnum.UpgradeObject, "Untagged", u => { }) };
        });
        pools.Add<PoolsController>(c => c.poolList = new List<Pool> { enemies, items });
        ExplosionPool(pools);
    }

    static void TutorialCanvas(PlayerController player)
    {
        GameObject canvas = Build.UI("Canvas");
        Canvas canvasComponent = canvas.Add<Canvas>();

        GameObject inGame = Build.UI("InGameUI", canvas.transform);
        Placeholders.Sounds(inGame, "buttonClick");
        TutorialGameUIController ui = inGame.Add<TutorialGameUIController>();
        Build.Button(inGame.transform, ui, "pauseGame");

        InfoModalWindow info = InfoWindow(canvas.transform);
        GameObject pause = Build.UI("PauseUI", canvas.transform);
        Build.Text("Title", pause.transform, "Pause");
        Image pauseFade = Build.Image("BlackBG", pause.transform, false);
        Placeholders.Sounds(pause, "buttonClick");
        TutorialPauseUIController menu = pause.Add<TutorialPauseUIController>(p => p.blackBG = pauseFade);
        Build.Button(pause.transform, menu, "continueGame");
        Build.Button(pause.transform, menu, "restartTutorialButton");
        Button exit = Build.UI("mainMenu", pause.transform).Add<Button>();
        exit.onClick.AddPersistentListener(menu, "mainMenu", exit.gameObject);

        GenericModalWindow window = ModalWindow(canvas.transform);
        PopUpBar(canvas.transform);
        GameObject android = AndroidControls(canvas.transform, canvasComponent, player);

        Image cover = Build.Image("BlackBG", canvas.transform);
        cover.color = Color.black;
        canvas.Add<TutorialCanvasController>(c => {
            c.inGameUI = inGame;
            c.androidUI = android;
            c.pauseUI = pause;
            c.blackBG = cover;
            c.modalWindow = window;
            c.infoModalWindow = info;
        });
    }
}
