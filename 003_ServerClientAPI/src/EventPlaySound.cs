/*
 * Plays sound effects through SoundManager.Instance, with one parameterless method per slot of the
 * sources list. Play0 through Play9 each pass the tag and index of the entry at the matching
 * position. The list must therefore hold at least that many entries, or the call throws
 * ArgumentOutOfRangeException. PlayFast reuses the first entry's tag and passes true in place of
 * an index.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventPlaySound : MonoBehaviour {
		public List<EventSoundSource> sources = new List<EventSoundSource> ();
		void Start () {

		}

		void Update () {

		}

		void Play0(){
				SoundManager.Instance.PlaySE (sources [0].tag, sources [0].index);
		}
		void Play1(){
				SoundManager.Instance.PlaySE (sources [1].tag, sources [1].index);
		}
		void Play2(){
				SoundManager.Instance.PlaySE (sources [2].tag, sources [2].index);
		}
		void Play3(){
				SoundManager.Instance.PlaySE (sources [3].tag, sources [3].index);
		}
		void Play4(){
				SoundManager.Instance.PlaySE (sources [4].tag, sources [4].index);
		}
		void Play5(){
				SoundManager.Instance.PlaySE (sources [5].tag, sources [5].index);
		}
		void Play6(){
				SoundManager.Instance.PlaySE (sources [6].tag, sources [6].index);
		}
		void Play7(){
				SoundManager.Instance.PlaySE (sources [7].tag, sources [7].index);
		}
		void Play8(){
				SoundManager.Instance.PlaySE (sources [8].tag, sources [8].index);
		}
		void Play9(){
				SoundManager.Instance.PlaySE (sources [9].tag, sources [9].index);
		}

		void PlayFast(){
		SoundManager.Instance.PlaySE (sources[0].tag,true);
		}
	}
