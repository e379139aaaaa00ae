// Stands in for the sound driver library Slb (SndDrv, AudioTable). It does the work through the
// Unity stand-in: a request loads the clip it names from the data folder with
// Resources.Load<AudioClip> ("sound/bgm_NN", "sound/se_NNN", "sound/voice_NNN") and plays it on
// an AudioSource of its own game object; a clip that is not there plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Slb {
	public class AudioTable {
		// channel numbers: 0 music, 1-3 sound effects, 4 voice
		public static int CH_BGM = 0;
		public static int CH_VOICE = 4;
		public static int CH_MAX = 5;
	}

	public class SndDrv {
		static GameObject obj;
		static AudioSource[] src;
		static float[] vol = { 1f, 1f, 1f };	// music, effects, voice
		static int bgm_no = -1;
		static int jingle_bgm = -1;				// music to resume after a jingle on CH_BGM

		// clip name last played on each channel ("" when none), and every clip played
		public static string[] playing = new string[5] { "", "", "", "", "" };
		public static List<string> played = new List<string>();

		static AudioSource source(int ch) {
			if (obj == null) {
				obj = new GameObject("SndDrv");
				src = new AudioSource[AudioTable.CH_MAX];
				for (int i = 0; i < src.Length; i++) {
					src[i] = obj.AddComponent<AudioSource>();
				}
			}
			return src[ch];
		}

		static float ch_vol(int ch) {
			if (ch == AudioTable.CH_BGM) return vol[0];
			if (ch == AudioTable.CH_VOICE) return vol[2];
			return vol[1];
		}

		static void play(int ch, string name, bool loop) {
			AudioSource s = source(ch);
			s.Stop();
			playing[ch] = "";
			AudioClip clip = Resources.Load<AudioClip>(name);
			if (clip == null) {
				return;
			}
			s.clip = clip;
			s.loop = loop;
			s.volume = ch_vol(ch);
			s.Play();
			playing[ch] = name;
			played.Add(name);
		}

		public static void bgm_req(int no) {
			// the same music again keeps playing
			if (no == bgm_no && playing[AudioTable.CH_BGM] != "") {
				return;
			}
			bgm_no = no;
			jingle_bgm = -1;
			play(AudioTable.CH_BGM, string.Format("sound/bgm_{0:D2}", no), true);
		}

		public static void se_req(int no, int ch) {
			if (ch < 0 || ch >= AudioTable.CH_MAX) {
				return;
			}
			// an effect on the music channel is a jingle; the music resumes after it
			if (ch == AudioTable.CH_BGM) {
				jingle_bgm = bgm_no;
				bgm_no = -1;
			}
			play(ch, string.Format("sound/se_{0:D3}", no), false);
		}

		public static void voice_req(int no) {
			play(AudioTable.CH_VOICE, string.Format("sound/voice_{0:D3}", no), false);
		}

		public static void se_stop(int ch) {
			if (ch < 0 || ch >= AudioTable.CH_MAX) {
				return;
			}
			source(ch).Stop();
			playing[ch] = "";
			if (ch == AudioTable.CH_BGM) {
				bgm_no = -1;
				jingle_bgm = -1;
			}
		}

		// levels 0..1 for music, effects and voice; a negative level leaves that one as it is
		public static void vol_set(float bgm, float se, float voice) {
			if (bgm >= 0f) vol[0] = bgm;
			if (se >= 0f) vol[1] = se;
			if (voice >= 0f) vol[2] = voice;
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				source(ch).volume = ch_vol(ch);
			}
		}

		// once a jingle has finished, the music it interrupted starts again
		public static void jingle_play_chk() {
			if (jingle_bgm < 0 || source(AudioTable.CH_BGM).isPlaying) {
				return;
			}
			int no = jingle_bgm;
			jingle_bgm = -1;
			bgm_req(no);
		}

		// each frame: a channel whose clip has ended is marked free
		public static void snd_drv_ctrl() {
			for (int ch = 0; ch < AudioTable.CH_MAX; ch++) {
				if (playing[ch] != "" && !source(ch).isPlaying) {
					playing[ch] = "";
				}
			}
		}
	}
}
