using UnityEngine;

// The game's sound: it keeps the music it was told to play and the volumes that the settings menu gives it; it
// loads no sound clips and plays none.
public class AudioManager : SparkSingleton<AudioManager>
{
    public enum SoundType
    {
        click,
        adventure, angel, bomb, close, complete, diamond1, drop, energy, equipment, evolution, evolutionhero, fail,
        flash, frozen, get1, getoff, getProp, ghost, heal, hit, levelup, lionroar, lose, magic, magnet, mail, milk,
        milk1, missile, morph, open, prop, qualifying, resolve, revive, reward, robot, rockshield, role, runfortime,
        setting, shield, shield1, shop, space, speed, spray, time, unlock, unlockheron, upgrade, victroy, wear, win1,
        win2,
    }

    public enum MusicType
    {
        MainUI,
        Battle1,
        Battle2,
        Battle3,
    }

    private MusicType music;
    private bool musicPlaying;
    private float bgmVolume = 1f;
    private float soundVolume = 1f;

    public void PlaySound(SoundType sound)
    {
    }

    public void StopAllLoopSound()
    {
    }

    public void PlayMusic(MusicType type)
    {
        music = type;
        musicPlaying = true;
    }

    public void PlayRandomMusic(params MusicType[] types)
    {
        PlayMusic(types[Random.Range(0, types.Length)]);
    }

    public void StopMusic()
    {
        musicPlaying = false;
    }

    // the volumes are the player's settings too (UserConfig, which the settings menu reads them back from)
    public void SetBgmVolume(float volume)
    {
        bgmVolume = volume;
        RalbeTia.GameConfig.UserConfig.Instance.SetBgmVolume(volume);
    }

    public void SetSoundVolume(float volume)
    {
        soundVolume = volume;
        RalbeTia.GameConfig.UserConfig.Instance.SetSoundVolume(volume);
    }
}
