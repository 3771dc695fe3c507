/*
 * Runs offline drills in which a ball is launched from recorded positions toward targets.
 * Ballfinder polls every 0.1 s for the tagged ball, attaches Balltraining once, and keeps the ball
 * non-kinematic in free play (mode 99). SelectMode arms the goal colliders for one side and
 * restarts Train, which plays ten AttackRecord steps: indices 0–9 for mode 1, 10–19 otherwise.
 * BallDestroyed reports the outcome back to Train through BallAlive and Iscompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TrainingManager : MonoBehaviour
{
	private static TrainingManager _instance;

	public GameObject Ball;

	public GameObject Car;

	public GameObject TestBAll;

	public int TrainingMode = 99;

	public int WaveID;
	/// <summary>
	/// Twenty steps are expected, the first ten for mode 1 and the rest for mode 2, as Filldata
	/// numbers them.
	/// </summary>
	public List<metarecord> AttackRecord = new List<metarecord>();

	public GameObject[] Targets;

	public GameObject[] Ballpos;

	public Text WaveTxt;

	public Text TimerTx;

	public bool BallAlive;

	public int InterationId;

	public GameObject ScreeNcompleted;

	public Text PerTXT;

	public GoalPost[] GPSTS;

	public static TrainingManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
		GPSTS = FindObjectsOfType<GoalPost>();
	}

	private void Start()
	{
		InvokeRepeating("Ballfinder", 0f, 0.1f);
	}

	private void Ballfinder()
	{
		// A missing ball throws here and is ignored, so the poll simply retries on its next tick.
		try
		{
			Ball = GameObject.FindGameObjectWithTag("Ball").gameObject;
			// The Balltraining component marks a ball already set up, so this block runs once per
			// ball.
			if ((Object)Ball.transform.GetComponent<Balltraining>() == (Object)null)
			{
				if (TrainingMode != 99)
				{
					Ball.gameObject.GetComponent<Rigidbody>().isKinematic = true;
				}
				else
				{
					Ball.gameObject.GetComponent<Rigidbody>().isKinematic = false;
				}
				Ball.gameObject.AddComponent<Balltraining>();
				Car = GameObject.FindGameObjectWithTag("Player").gameObject;
			}
			if (TrainingMode == 99)
			{
				Ball.gameObject.GetComponent<Rigidbody>().isKinematic = false;
			}
		}
		catch (System.Exception)
		{
		}
	}

	private IEnumerator Train()
	{
		if (TrainingMode == 1)
		{
			WaveID = 0;
		}
		else
		{
			WaveID = 10;
		}
		int counter = 0;
		int MaxTry = 0;
		while (counter != 10)
		{
			int padd;
			if (TrainingMode != 1)
			{
				padd = 10;
			}
			else
			{
				padd = 0;
			}
			// WaveID starts at the same offset as padd and advances with counter, so item and
			// AttackRecord[WaveID] are the same step.
			metarecord item = AttackRecord[counter + padd];
			WaveTxt.text = counter + 1 + "/10";
			if ((Object)Ball.gameObject == (Object)null)
			{
				yield return new WaitUntil(() => (Object)Ball.gameObject != (Object)null);
			}
			if (GameManager.Instance.gamePause)
			{
				yield return new WaitUntil(() => !GameManager.Instance.gamePause);
			}
			BallAlive = true;
			Ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
			Ball.GetComponent<Rigidbody>().useGravity = false;
			Ball.transform.GetComponent<Rigidbody>().isKinematic = false;
			Ball.transform.position = item.BallPosition.position;
			Ball.transform.LookAt(AttackRecord[WaveID].TargetPosition);
			AddForceToBall();
			Ball.GetComponent<Rigidbody>().useGravity = true;
			if (TrainingMode == 1)
			{
				if (BallAlive)
				{
					// Mode 1 allows 12 seconds; once BallDestroyed clears BallAlive, the remaining
					// iterations only show the goal text without waiting.
					for (int ui = 12; ui >= 0; ui--)
					{
						if (BallAlive)
						{
							TimerTx.text = ui + string.Empty;
							yield return new WaitForSeconds(1f);
							continue;
						}
						TimerTx.text = string.Empty + LocalizationLang.Instance.DynamicString("GOAL") + string.Empty;
					}
				}
				Car.GetComponent<FunCarController>().BoostRefill(5f);
			}
			else
			{
				if (BallAlive)
				{
					// Here a ball still alive after the 6-second countdown completes the step.
					for (int ui = 6; ui >= 0; ui--)
					{
						if (BallAlive)
						{
							TimerTx.text = ui + string.Empty;
							yield return new WaitForSeconds(1f);
							continue;
						}
						TimerTx.text = "FL";
					}
					if (BallAlive)
					{
						item.Iscompleted = true;
					}
				}
				else
				{
					TimerTx.text = string.Empty + LocalizationLang.Instance.DynamicString("FAIL") + string.Empty;
					yield return new WaitForSeconds(1f);
				}
				Car.GetComponent<FunCarController>().BoostRefill(5f);
			}
			// A success advances; a failure repeats the step once. For example, two failures give
			// MaxTry 1 then 2, which advances anyway and resets MaxTry to 0.
			if (item.Iscompleted)
			{
				WaveID++;
				counter++;
				MaxTry = 0;
			}
			else
			{
				MaxTry++;
				if (MaxTry == 2)
				{
					WaveID++;
					counter++;
					MaxTry = 0;
				}
			}
			// A surviving ball is parked kinematic at the next step and the round restarted; a
			// destroyed ball only updates the spawn location. WaveID 20 is past the last record,
			// so nothing is placed.
			if (BallAlive && WaveID <= 19)
			{
				GameManager.Instance.BallSpawnLocation = AttackRecord[WaveID].BallPosition.position;
				Ball.transform.position = AttackRecord[WaveID].BallPosition.position;
				Ball.transform.LookAt(AttackRecord[WaveID].TargetPosition);
				Ball.transform.GetComponent<Rigidbody>().isKinematic = true;
				Ball.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
				Car.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
				GameManager.Instance.RestartGame1();
			}
			if (!BallAlive && WaveID <= 19)
			{
				GameManager.Instance.BallSpawnLocation = AttackRecord[WaveID].BallPosition.position;
			}
		}
		int Per = 0;
		// Each completed record of the current mode adds 10: 5 completions give 50, shown red, and
		// 6 give 60, shown green.
		foreach (metarecord current in AttackRecord)
		{
			if (current.Mode == TrainingMode && current.Iscompleted)
			{
				Per += 10;
			}
		}
		if (Per <= 50)
		{
			PerTXT.color = Color.red;
		}
		else
		{
			PerTXT.color = Color.green;
		}
		PerTXT.text = Per + "%";
		// Only a perfect run writes the stat, and only when it is not already 100, so the save and
		// report happen once.
		if (Per == 100)
		{
			if (TrainingMode == 1)
			{
				if (ProfileManager.Instance.Pstats.Attack != 100)
				{
					ProfileManager.Instance.Pstats.Attack = 100;
					ProfileManager.Instance.SaveSimple();
					SocialManager.Instance.ReportTrainning();
				}
			}
			else if (TrainingMode == 2 && ProfileManager.Instance.Pstats.Defence != 100)
			{
				ProfileManager.Instance.Pstats.Defence = 100;
				ProfileManager.Instance.SaveSimple();
				SocialManager.Instance.ReportTrainning();
			}
		}
		ScreeNcompleted.SetActive(true);
		yield return null;
	}

	/// <summary>
	/// Moves the BallPosition transform of the record matching InterationId and Mode to where the
	/// ball is now.
	/// </summary>
	public void SetCurrentPosition(int Mode)
	{
		foreach (metarecord current in AttackRecord)
		{ 
			if (InterationId == current.StepId && Mode == current.Mode)
			{
				current.BallPosition.position = Ball.transform.position;
			}
		}
	}

	public void TestIteration()
	{
		TestBAll.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
		TestBAll.transform.position = AttackRecord[InterationId].BallPosition.position;
		TestBAll.transform.LookAt(AttackRecord[InterationId].TargetPosition);
		TestBAll.GetComponent<Rigidbody>().AddRelativeForce(0f, 0f, AttackRecord[InterationId].Force, ForceMode.Impulse);
	}

	/// <summary>
	/// Force is an impulse along the ball's forward axis, which LookAt has just pointed at the
	/// target.
	/// </summary>
	public void AddForceToBall()
	{
		Ball.transform.LookAt(AttackRecord[WaveID].TargetPosition);
		Ball.GetComponent<Rigidbody>().AddRelativeForce(0f, 0f, AttackRecord[WaveID].Force, ForceMode.Impulse);
	}

	/// <summary>
	/// Numbers records by list order and pairs each with the Targets and Ballpos entry of the same
	/// index, so both arrays need at least as many entries as AttackRecord.
	/// </summary>
	public void Filldata()
	{
		int num = 0;
		foreach (metarecord current in AttackRecord)
		{
			current.StepId = num;
			current.Mode = ((num <= 9) ? 1 : 2);
			current.TargetPosition = Targets[num].transform;
			current.BallPosition = Ballpos[num].transform;
			num++;
		}
	}

	public void SelectFreeplay()
	{
		// Free play ends a running drill.
		StopAllCoroutines();
		// InvokeRepeating calls are not coroutines, so Ballfinder keeps polling after this.
		TrainingMode = 99;
		GameManager.Instance.RoundOver();
		GameManager.Instance.RestartRound();
	}

	public void SelectMode(int tMode)
	{
		TrainingMode = tMode;
		if (TrainingMode == 1)
		{
			WaveID = 0;
		}
		else
		{
			WaveID = 10;
		}
		// Mode 1 enables box colliders only on team 0 goals and other modes only on team 1 goals;
		// only the first two GoalPost objects found are checked.
		if (tMode == 1)
		{
			if (this.GPSTS[0].TeamId == 1)
			{
				this.GPSTS[0].transform.GetComponent<BoxCollider>().enabled = false;
			}
			if (this.GPSTS[1].TeamId == 1)
			{
				this.GPSTS[1].transform.GetComponent<BoxCollider>().enabled = false;
			}
			if (this.GPSTS[0].TeamId == 0)
			{
				this.GPSTS[0].transform.GetComponent<BoxCollider>().enabled = true;
			}
			if (this.GPSTS[1].TeamId == 0)
			{
				this.GPSTS[1].transform.GetComponent<BoxCollider>().enabled = true;
			}
		}
		else
		{
			if (this.GPSTS[0].TeamId == 0)
			{
				this.GPSTS[0].transform.GetComponent<BoxCollider>().enabled = false;
			}
			if (this.GPSTS[1].TeamId == 0)
			{
				this.GPSTS[1].transform.GetComponent<BoxCollider>().enabled = false;
			}
			if (this.GPSTS[0].TeamId == 1)
			{
				this.GPSTS[0].transform.GetComponent<BoxCollider>().enabled = true;
			}
			if (this.GPSTS[1].TeamId == 1)
			{
				this.GPSTS[1].transform.GetComponent<BoxCollider>().enabled = true;
			}
		}
		GameManager.Instance.RoundOver();
		GameManager.Instance.RestartRound();
		// Stopping first keeps a single Train running when a mode is chosen again.
		StopAllCoroutines();
		StartCoroutine(Train());
		if ((Object)Ball == (Object)null)
		{
			Ball = GameObject.FindGameObjectWithTag("Ball");
		}
		Ball.gameObject.GetComponent<Balltraining>().InitialLocation();
	}

	public void ExitTraining()
	{
		NetworkManager.singleton.StopHost();
		Application.LoadLevel(1);
	}

	public void RestartTrainning()
	{
		Application.LoadLevel("Trainning");
	}

	public void BallDestroyed()
	{
		// In mode 1 the ball disappearing completes the step; otherwise it only marks the ball
		// gone, which Train counts as a failure.
		if (TrainingMode == 1)
		{
			AttackRecord[WaveID].Iscompleted = true;
		}
		BallAlive = false;
	}

	[System.Serializable]
	public class metarecord
	{
		public int StepId;

		public int Mode;

		public Transform BallPosition;

		public Transform TargetPosition;

		public float Force;

		public bool Iscompleted;
	}
}
