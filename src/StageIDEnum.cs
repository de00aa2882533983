/// <summary>
/// Numbers each stage from one to five, with zero meaning no stage.
/// </summary>
public enum StageIDEnum {
    None = 0,
    CubeBossLevel = 1,
    MachineGunBossLevel = 2,
    TrickyCheaterBossLevel = 3,
    RamielBossLevel = 4,
    FinalStageLevel = 5,
}
