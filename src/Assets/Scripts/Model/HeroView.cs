/// <summary>
/// A hero's look. The player heroes are their hero config ids (Hero.json: 100 HeroFire, 101 HeroWater, 102 HeroGrass,
/// and the unique props 1000-1008 follow the same order), so `(HeroView)heroData.configID` and `(int)AIView` convert
/// both ways; HeroConfigData.PlayerView lists them. The other looks are AI-only views and skins (prefab names in
/// HeroConfigData.GetHeroView), outside the config ids.
/// </summary>
public enum HeroView
{
    HeroFire = 100,
    HeroWater = 101,
    HeroGrass = 102,
    HeroGhost = 103,
    HeroFly = 104,
    HeroSuper = 105,
    HeroRock = 106,
    HeroNWater = 107,
    HeroQueen = 108,

    BlackMan_1 = 200,
    HeroRabbit = 201,
    HeroYueFei = 202,
    HeroDouxiao = 203,

    AI_grass_01 = 301,
    AI_grass_02 = 302,
    AI_grass_03 = 303,
    AI_water_01 = 311,
    AI_water_02 = 312,
    AI_water_03 = 313,
    AI_ghost_01 = 321,
    AI_ghost_02 = 322,
    AI_ghost_03 = 323,
    AI_rock_01 = 331,
    AI_rock_02 = 332,
    AI_rock_03 = 333,
    AI_fly_01 = 341,
    AI_fly_02 = 342,
    AI_fly_03 = 343,
    AI_machine_01 = 351,
    AI_machine_02 = 352,
    AI_machine_03 = 353,
}
