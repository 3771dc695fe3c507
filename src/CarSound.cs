/*
 * Plays the engine and boost sounds for one car and gives it a second source for jump clips. Start
 * fills ad with every AudioSource on the object, and the code uses indices 0, 1 and 2 of it: ad[0]
 * for the engine loop, ad[1] for the looping boost and ad[2] for the boost start and end clips.
 * Only the car owned by this client polls SoundMaster, so only that car's engine pitch and boost
 * audio change; other cars keep a fixed engine loop.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;
using System.Collections;

public class CarSound : MonoBehaviour
{
	FunCarController fcc;
	Rigidbody rbody;

	public AudioSource[] ad;

	public AudioClip[] CarEngineLoop;
	public AudioSource CarMovements;
	bool isStoped = true;

	float rbodyvel, difPitch;

	public AudioClip[] BoostSounds;
	
	IEnumerator BoostStarter;
	IEnumerator BoostStoper;
	bool isStarted;
	bool isLocalPlayer;

	void Awake ()
	{
		// The first added source gets priority 0, the most important level in Unity; the second is
		// kept as CarMovements for the jump clips.
		gameObject.AddComponent<AudioSource> ().priority = 0;
		CarMovements = gameObject.AddComponent<AudioSource> ();
	}

	void Start ()
	{
		// Ownership comes from the UNET NetworkIdentity in a local game and from the Photon view
		// otherwise.
		if (SelectGameType.Instance._ISlocalGame) {
			if (GetComponent<NetworkIdentity> ().isLocalPlayer) {
				isLocalPlayer = true;
			}
		} else {
			if (GetComponent<PhotonView> ().isMine) {
				isLocalPlayer = true;
			}
		}

		fcc = GetComponent<FunCarController> ();
		rbody = GetComponent<Rigidbody> ();
		ad = GetComponents<AudioSource> ();

		foreach (var ad1 in ad) {
			ad1.outputAudioMixerGroup = SoundHolder.Instance.Am;
		}

		CarEngineLoop = SoundHolder.Instance.CarEngineLoop;

		BoostSounds = SoundHolder.Instance.CarBoostSounds;

		difPitch = Mathf.Abs (0.100000024f);

		CarMovements.outputAudioMixerGroup = SoundHolder.Instance.Am;

		CarMovements.volume = 0.7f;

		if (isLocalPlayer) {
			// PlayerSelectedCar is read as 1-based, so car 1 selects CarEngineLoop[0].
			ad [0].clip = CarEngineLoop [ProfileManager.Instance.Pstats.PlayerSelectedCar - 1];
			ad [0].volume = 0.6f;
			ad [0].Play ();
			InvokeRepeating ("SoundMaster", 0f, Time.fixedDeltaTime);

		} else {
			ad [0].clip = CarEngineLoop [3];
			ad [0].volume = 0.6f;
			ad [0].Play ();
			InvokeRepeating ("SoundDummy", 0f, 0.2f);

		}

	}

	void SoundDummy ()
	{

	}

	void SoundMaster ()
	{
		rbodyvel = rbody.velocity.magnitude;
		// Pitch eases toward a target each tick, e.g. throttle -0.5 aims at 1.6, no throttle at
		// speed 50 aims at 1.3, and no throttle above speed 100 aims at 1.0.
		if (CrossPlatformInputManager.GetAxis ("Vertical") > 0.1f || CrossPlatformInputManager.GetAxis ("Vertical") < -0.1f) {

			float val = CrossPlatformInputManager.GetAxis ("Vertical");
			if (val < 0) {
				val *= -1;
			}
			ad [0].pitch = Mathf.Lerp (ad [0].pitch, val + 1.1f, Time.deltaTime * 10.0f);
		} else if (rbodyvel <= 100) {
			ad [0].pitch = Mathf.Lerp (ad [0].pitch, (rbodyvel / 100) + 0.8f, Time.deltaTime * 10.0f);
		} else {
			ad [0].pitch = Mathf.Lerp (ad [0].pitch, 1.0f, Time.deltaTime * 20f);
		}

		if (fcc.speedboostON) {
			// The start sequence begins only while the boost loop is silent; StartAudio1 plays the
			// start clip on ad[2] and, after half its length, loops BoostSounds[1] on ad[1].
			if (!ad [1].isPlaying) {
				BoostStarter = StartAudio1 ();
				if (!isStarted) {
					StartCoroutine (BoostStarter);
				}
				isStoped = false;
			}

		} else {
			if (ad [1].isPlaying) {
				// isStoped tells whether this boost already got its end clip; the first stop after
				// a boost cancels the start sequence and plays BoostSounds[2] once.
				if (!isStoped) {
					StopCoroutine (BoostStarter);

					ad [1].Stop ();
					ad [2].loop = false;
					ad [2].clip = BoostSounds [2];
					ad [2].Play ();
					isStarted = false;
					isStoped = true;
				} else {
					isStarted = false;
					ad [1].Stop ();
				}
			}
		}


	}

	public void SJump0 ()
	{
		CarMovements.clip = SoundHolder.Instance.JumpSounds [0];
		CarMovements.Play ();
	}

	public void SJump1 ()
	{
		CarMovements.clip = SoundHolder.Instance.JumpSounds [1];
		CarMovements.Play ();
	}

	IEnumerator StartAudio1 ()
	{
		isStarted = true;
		ad [2].loop = false;
		ad [2].clip = BoostSounds [0];
		ad [2].Play ();
		yield return new WaitForSeconds (BoostSounds [0].length * 0.5f);
		ad [1].loop = true;
		ad [1].clip = BoostSounds [1];
		ad [1].Play ();
		yield return null;
	}
}
