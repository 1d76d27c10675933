/*
 * Wraps three Unity audio sources for music, battle effects and menu sounds, and finds clips by
 * name prefix in two inspector-assigned lists. Every public play method gets its clip through
 * GetClip, which also records the index of the matched clip. PlaySoundEffect uses that index to
 * play each effect clip at most once between Update calls, because Update clears the record every
 * frame and reapplies the volumes.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioControl : MonoBehaviour
{
	public AudioSource v_Source_Music;
	public AudioSource v_Source_Sound_BattleEffect;
	public AudioSource v_Source_Sound_Menu;
	public List<AudioClip> pClipsSFX;
	public List<AudioClip> pClipsMusic;
	
	private AudioClip m_CurrentMusic;

	private List<int> 	m_PlayedSoundTypes;
	private int			m_CurrentClipIndex_Active;
	private List<AudioClip> 		pClipsSpeak;
	private bool 		m_IsMusicMuted = false;
	
	private readonly float pMUSIC_DEFAULTVOLUME = 0.7f;
	
	/// <summary>
	/// Clones the prefab, which must carry an AudioControl, and runs PreloadClips before returning.
	/// Update clears m_PlayedSoundTypes, so that list has to exist before the first frame.
	/// </summary>
	public static AudioControl Instantiate(GameObject a_GameObject)
	{
		GameObject _Object = GameObject.Instantiate(a_GameObject) as GameObject;
		AudioControl _AudioControl = _Object.GetComponent<AudioControl>();
		_AudioControl.PreloadClips();
		return _AudioControl;
	}
	
	public void PreloadClips()
	{
		for(int i=0; i<(int)eMusicTracks.COUNT; ++i)
		{
			GetClip(eClipLists.ListMusic, ((eMusicTracks)i).ToString());
		}
		for(int i=0; i<(int)eSoundsMenu.COUNT; ++i)
		{
			GetClip(eClipLists.ListSFX, ((eSoundsMenu)i).ToString());
		}
		// Looks up the effect sounds with enum values 1 through 38; as in the two loops above, the
		// clips it finds are discarded.
		for(int i=1; i<39; ++i)
		{
			GetClip(eClipLists.ListSFX, ((EffectTypes.eEffectSounds)i).ToString());
		}
		
		m_IsMusicMuted = false;
		
		m_PlayedSoundTypes = new List<int>();
		
		// Index 0 holds SpeakMale and index 1 holds SpeakFemale, and PlaySpeak picks between them
		// by the integer value of eGender.
		pClipsSpeak = new List<AudioClip>();
		pClipsSpeak.Add(GetClip(eClipLists.ListSFX, eSoundsMenu.SpeakMale.ToString()));
		pClipsSpeak.Add(GetClip(eClipLists.ListSFX, eSoundsMenu.SpeakFemale.ToString()));
	}
	
	private void	Update()
	{
		m_PlayedSoundTypes.Clear();
		
		// Volumes are rewritten every frame, so MuteMusic takes effect at the next Update and
		// lasts until PlayMusic clears the flag.
		v_Source_Music.volume = 			(m_IsMusicMuted)? 0.0f : pMUSIC_DEFAULTVOLUME;
		v_Source_Sound_BattleEffect.volume = 	pMUSIC_DEFAULTVOLUME;
		v_Source_Sound_Menu.volume = 		pMUSIC_DEFAULTVOLUME;
	}
	
	public void PlayMusic(eMusicTracks a_Enum)
	{
		AudioClip _Clip = GetClip(eClipLists.ListMusic, a_Enum.ToString());
		if(_Clip != null)
		{
			PlayMusic(_Clip);
		}
	}
	
	public void PlayDungeonMusic()
	{
		string _Name = "Dungeon_" + GameSession.GetCurrentDungeonInfo().Dungeon.ToString();
		if(GameSession.IsAtFinalStage())
		{
			_Name +="_Boss";
		}
		// Outside the final stage the boss track is excluded. For a dungeon named Cave, the prefix
		// "Dungeon_Cave" would otherwise also match "Dungeon_Cave_Boss". If no clip matches, the
		// title menu track plays instead.
		AudioClip _Clip = GetClip(eClipLists.ListMusic, _Name, !GameSession.IsAtFinalStage());
		if(_Clip != null)
		{
			PlayMusic(_Clip);
		}
		else
		{
			PlayMusic(AudioControl.eMusicTracks.Screen_TitleMenu);
		}
	}
	
	private void PlayMusic(AudioClip a_NewClip)
	{
		// Playback only starts while GameSettings.EnableHints is true, but the clip is stored
		// either way so UpdateMusicState can start it later.
		if(GameSettings.EnableHints)
		{
			v_Source_Music.Stop();
			v_Source_Music.clip = a_NewClip;
			v_Source_Music.Play();
			
			m_IsMusicMuted = false;
		}
		m_CurrentMusic = a_NewClip;
	}
	
	public void PlaySoundEffect(EffectTypes.eEffectSounds a_EnumToSet_SFX, bool a_Looped = false)
	{
		if(!GameSettings.EnableSound)
		{
			return;
		}
		
		AudioClip _Clip = GetClip(eClipLists.ListSFX, a_EnumToSet_SFX.ToString());
		if(_Clip == null)
		{
			return;
		}
		
		// GetClip set m_CurrentClipIndex_Active just above, so a second request for the same clip
		// before the next Update returns here.
		if(m_PlayedSoundTypes.Contains(m_CurrentClipIndex_Active))
		{
			return;
		}
		m_PlayedSoundTypes.Add(m_CurrentClipIndex_Active);
		
		v_Source_Sound_BattleEffect.loop = a_Looped;
		if(a_Looped)
		{
			v_Source_Sound_BattleEffect.clip = _Clip;
			v_Source_Sound_BattleEffect.Play();
		}
		else
		{
			v_Source_Sound_BattleEffect.PlayOneShot(_Clip);
		}
	}

	public void PlayMenuSound(eSoundsMenu a_EnumToSet_SFX)
	{
		if(!GameSettings.EnableSound)
		{
			return;
		}
		AudioClip _Clip = GetClip(eClipLists.ListSFX, a_EnumToSet_SFX.ToString());
		if(_Clip != null)
		{
			v_Source_Sound_Menu.PlayOneShot(_Clip);		
		}
	}
	
	public void PlaySpeak(eGender a_Gender)
	{
		if(!GameSettings.EnableSound)
		{
			return;
		}
		if(v_Source_Sound_Menu.isPlaying)
		{
			return;
		}
		v_Source_Sound_Menu.clip = pClipsSpeak[(int)a_Gender];
		v_Source_Sound_Menu.Play();
	}
	
	private AudioClip GetClip(eClipLists a_List, string a_Name, bool a_RequiresNoBoss = false)
	{
		// eClipLists value 0 (ListSFX) selects the effect list and any other value selects the
		// music list. The first clip whose name starts with a_Name wins, and a miss sets the index
		// to -1.
		List<AudioClip> _List = (int)a_List == 0 ? pClipsSFX : pClipsMusic;
		for(int i=0; i<_List.Count; ++i)
		{
			if(_List[i].name.StartsWith(a_Name))
			{
				if(!a_RequiresNoBoss || !_List[i].name.Contains("Boss"))
				{
					m_CurrentClipIndex_Active = i;
					return _List[i];
				}
			}
		}
		
		m_CurrentClipIndex_Active = -1;
		return null;
	}

	public void UpdateMusicState()
	{
		if(GameSettings.EnableHints && !v_Source_Music.isPlaying)
		{
			PlayMusic(m_CurrentMusic);
		}
		if(!GameSettings.EnableHints && v_Source_Music.isPlaying)
		{
			v_Source_Music.Stop();
		}
	}
	
	public void MuteMusic()
	{
		m_IsMusicMuted = true;
	}
	
	private enum eClipLists
	{
		ListSFX,
		ListMusic
	}
	
	public enum eMusicTracks
	{
		Screen_TitleMenu,
		Screen_Tavern,
		Screen_Town,
		Screen_Inventory,
		Screen_Victory,
		Screen_Graveyard,
		Screen_Overland,
		Screen_Temple,
		Screen_Library,
		Screen_Party,
		Screen_Progress,
		
		COUNT
	}
	
	public enum eSoundTypes
	{
		BattleEffect,
		Menu
	}
	
	public enum eSoundsMenu
	{
		Buy,
		Click,
		DoorClose,
		DoorOpen,
		DragDropEnter,
		EngageBattle,
		Equip,
		LevelUp,
		QuestAccepted,
		QuestFinished,
		Sell,
		SpeakFemale,
		SpeakMale,
		SwitchToggle,
		TavernDrink,
		Trash,
		UnlockedPopup,
		
		COUNT
	}
}
