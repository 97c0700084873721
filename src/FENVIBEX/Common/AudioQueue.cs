/*
 * Plays clips back to back on two alternating AudioSources, scheduling each on the audio DSP clock
 * rather than per frame. Callers stage the next clip with SetNextClip. Update schedules it about
 * one second before its start time and then flips _flip, so _clips[_flip] is the clip waiting to
 * be scheduled and the other slot holds the one last scheduled. A coroutine raises ClipChanged
 * when the scheduled clip begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FENVIBEX.Common;

namespace FENVIBEX.Common {
public class AudioQueue : MonoBehaviour 
{
	public delegate void ClipChangeDelegate();		// callback signature for the "clip change" delegate
	public event ClipChangeDelegate ClipChanged;	// publishing an event name

	public float BPM = 140;
	public int BeatsPerSegment = 16;
	private AudioClip[] _clips = new AudioClip[2];
	private AudioSource[] _audioSources = new AudioSource[2];
	public bool Running;

	/// <summary>
	/// DSP time at which the staged clip is due to start.
	/// </summary>
	private double _nextEventTime;
	private int _flip;
	
	private void Start() {
		
		if(_audioSources != null) {
			// create the 2 audio sources
			for(int i = 0; i < 2; i++) {
				_audioSources[i] = gameObject.AddComponent<AudioSource>();
			}
			// start the timer and run
			_nextEventTime = AudioSettings.dspTime + 2.0f;
			Running = true;
		}
	}

	private void Update() {
		
		if(!Running) {
			return;
		}
		
		double time = AudioSettings.dspTime;
		// After a stall or pause the due time is pulled up to now, so a late clip starts at once
		// rather than at a time already past.
		if(_nextEventTime < time) {
			_nextEventTime = time;
		}
		if(time + 1 > _nextEventTime) {
	
			float length = 0.0f;
			if(_clips[_flip] != null) {
				_audioSources[_flip].clip = _clips[_flip];
				length = _audioSources[_flip].clip.length;				
				_audioSources[_flip].PlayScheduled(_nextEventTime);
				
				StartCoroutine(CoroutineNotifyClipChanged((float)(_nextEventTime - time - 1)));
			}
			
			// The next slot follows the clip's length plus a gap of 60 / (BPM × BeatsPerSegment)
			// seconds, about 0.027 s with 140 and 16. With no staged clip only the gap is added,
			// and _flip still toggles.
			_nextEventTime += length + 60.0f / (BPM * BeatsPerSegment);
			_flip = 1 - _flip;
		}
	}

	public void Pause() {
		
		// The source last scheduled is the one in slot 1 - _flip.
		if(_audioSources[1 - _flip].isPlaying) {
			_audioSources[1 - _flip].Pause();
		}
		Running = false;
	}	

	public void Resume() {
		
		if(!_audioSources[1 - _flip].isPlaying) {
			_audioSources[1 - _flip].UnPause();
		}		
		Running = true;
	}

	public AudioClip CurrentClip {
		get {
			if(_clips == null) {
				return null;
			}
			return _clips[1 - _flip];
		}
	}

	public AudioClip StagedClip {
		get { 
			if(_clips == null) {
				return null;
			}
			return _clips[_flip];
		}
	}

	public void SetNextClip(AudioClip clip) {
		
		if(clip == null || _clips == null) {
			return;
		}
		
		// The staged source is still sounding from an earlier segment, so its clip is left alone.
		if(_audioSources[_flip] != null && _audioSources[_flip].isPlaying) {
			return;
		}
		
		_clips[_flip] = clip; 
	}

	
	private IEnumerator CoroutineNotifyClipChanged(float delay) {
		
		// The delay plus one equals the time left until the scheduled start, measured in scaled
		// game time.
		yield return new WaitForSeconds(delay + 1.0f);
		
		// The Update that started this coroutine has already toggled _flip. Unless another segment
		// was scheduled meanwhile, this therefore stops the other source, the one playing the
		// previous clip.
		_audioSources[_flip].Stop();
		if (ClipChanged != null) {
			ClipChanged();
		}
	}
}
}
