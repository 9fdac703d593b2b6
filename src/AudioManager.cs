using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music through MasterAudio, and keeps the player's sound and music
/// switches in PlayerPrefs. The music is the playlist named after the game state, while music is on.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public enum ButtonType
    {
        GENERIC,
        SELECT_ENEMY
    }

    public enum GameState
    {
        INTRO,
        VILLAGE,
        BATTLE,
        BATTLE_WIN,
        BATTLE_LOSS
    }

    private const string SFX_ENABLED_KEY = "AudioManager_SFXEnabled";
    private const string MUSIC_ENABLED_KEY = "AudioManager_MusicEnabled";
    private const string GENERIC_BUTTON_SOUND = "ui_button_generic";
    private const string SELECT_ENEMY_BUTTON_SOUND = "ui_button_select_enemy";

    private GameState m_GameState = GameState.INTRO;

    public bool IsSFXEnabled()
    {
        return PlayerPrefs.GetInt(SFX_ENABLED_KEY, 1) == 1;
    }

    public bool IsMusicEnabled()
    {
        return PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) == 1;
    }

    public void SetSFXEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(SFX_ENABLED_KEY, enabled ? 1 : 0);
    }

    public void SetMusicEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, enabled ? 1 : 0);
        PlayMusic();
    }

    public void SetGameState(GameState state, string introStep = null, bool stepSkipped = false)
    {
        m_GameState = state;
        PlayMusic();
    }

    private void PlayMusic()
    {
        if (IsMusicEnabled())
        {
            MasterAudio.StartPlaylist(m_GameState.ToString());
        }
        else
        {
            MasterAudio.StopAllPlaylists();
        }
    }

    public void PlayButtonSound(ButtonType type)
    {
        PlaySoundAndForget(type == ButtonType.SELECT_ENEMY ? SELECT_ENEMY_BUTTON_SOUND : GENERIC_BUTTON_SOUND);
    }

    public void PlaySoundAndForget(string soundName, bool interrupt = true)
    {
        PlaySound(soundName, 0f, interrupt);
    }

    /// <summary>
    /// Plays the sound after delay seconds; null when sound effects are switched off.
    /// </summary>
    public PlaySoundResult PlaySound(string soundName, float delay = 0f, bool interrupt = true)
    {
        if (!IsSFXEnabled())
        {
            return null;
        }
        return MasterAudio.PlaySound(soundName, 1f, null, delay);
    }

    public void StopSound(PlaySoundResult sound, float fadeTime)
    {
        if (sound != null && sound.ActingVariation != null)
        {
            sound.ActingVariation.FadeOutNow(fadeTime);
        }
    }
}
