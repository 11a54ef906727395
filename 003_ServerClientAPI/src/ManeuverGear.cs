/*
 * Extends two wires outward from this object toward the left and right screen-edge panels, then
 * fades and removes itself. Start aims each side at its panel, records the starting
 * anchor-to-panel distances and spawns smoke. Each Update grows a wire until its anchor comes
 * within anchorQuartWidth of the camera's viewport edge, then spawns one smoke puff for that side.
 * The field t, rising from 0 to 1, drives the shader values set while the left wire renders.
 */
using UnityEngine;
using System.Collections;

public class ManeuverGear : MonoBehaviour
{
	[SerializeField]
	UIWidget widget;

	[SerializeField]
	private float speed = 5.0f;

	[SerializeField]
	private float wireAnimSpeed = 5.0f;


	[SerializeField]
	private Transform left;
	[SerializeField]
	private Transform anchorLeft;
	[SerializeField]
	private UITexture wireLeft;

	[SerializeField]
	private Transform right;
	[SerializeField]
	private Transform anchorRight;
	[SerializeField]
	private UITexture wireRight;

	[SerializeField]
	private GameObject smokeEffectPref;

	[SerializeField]
	private AnimationCurve level;
	[SerializeField]
	private float levelCoef = 1.0f;


	[SerializeField]
	private AnimationCurve round;

	[SerializeField]
	private float roundCoef = 1.0f;

	[SerializeField]
	private AnimationCurve fetch;

	[SerializeField, Range(0.0f, 1.0f)]
	private float fetchCoef = 1.0f;

	private float t;


	private Transform destLeft, destRight;

	private float maxDistance;
	private float leftMaxDistance, rightMaxDistance;

	private bool isPlayLeftEndEffect;
	private bool isPlayRightEndEffect;

	private bool isDestroying;

	private float anchorQuartWidth;

	void Start()
	{
		// Wires start collapsed; Update raises these relative anchors each frame.
		wireLeft.topAnchor.relative = 0.0f;
		wireRight.topAnchor.relative = 0.0f;

		t = 0.0f;

		destLeft = GameObject.Find("Panel_TopBottom_Left").transform;
		destRight = GameObject.Find("Panel_TopBottom_Right").transform;

		Instantiate(smokeEffectPref, transform.position, Quaternion.identity);

		left.rotation = Quaternion.FromToRotation(Vector3.up, destLeft.position - transform.position);
		right.rotation = Quaternion.FromToRotation(Vector3.up, destRight.position - transform.position);
		
		leftMaxDistance = Vector3.Distance(destLeft.position, anchorLeft.position);
		rightMaxDistance = Vector3.Distance(destRight.position, anchorRight.position);
		maxDistance = Mathf.Max(leftMaxDistance, rightMaxDistance);

		// A quarter of the anchor texture's pixel width, as a fraction of screen width.
		anchorQuartWidth = anchorLeft.GetComponent<UITexture>().width / (float)Screen.width * 0.25f;

		// Only wireLeft gets this callback; each render pushes the curves' values at the current t
		// into its material.
		wireLeft.onRender = m => SetMaterialData(m);
	}
	void Update()
	{
		float minX = UICamera.mainCamera.ViewportToWorldPoint(Vector3.zero).x;
		if (minX < anchorLeft.position.x - anchorQuartWidth)
		{
			float d = Vector3.Distance(destLeft.position, anchorLeft.position);
			// Growth slows as the remaining distance shrinks, but never below half speed: with
			// speed 5 and d at 20% of the start, it grows 2.5 per second.
			wireLeft.topAnchor.relative += Time.deltaTime * speed * Mathf.Max(0.5f, d / leftMaxDistance);
		}
		else
		{
			if (isPlayLeftEndEffect == false)
			{
				Instantiate(smokeEffectPref, anchorLeft.position, Quaternion.identity);
				isPlayLeftEndEffect = true;
			}
		}

		float maxX = UICamera.mainCamera.ViewportToWorldPoint(Vector3.one).x;
		if (maxX > anchorRight.position.x + anchorQuartWidth)
		{
			float d = Vector3.Distance(destRight.position, anchorRight.position);
			wireRight.topAnchor.relative += Time.deltaTime * speed * Mathf.Max(0.5f, d / rightMaxDistance);
		}
		else
		{
			if (isPlayRightEndEffect == false)
			{
				Instantiate(smokeEffectPref, anchorRight.position, Quaternion.identity);
				isPlayRightEndEffect = true;
			}
		}

		// With wireAnimSpeed 5, t reaches its cap of 1 after 0.2 seconds.
		t = Mathf.Min(t + wireAnimSpeed * Time.deltaTime, 1.0f);

		if (isPlayLeftEndEffect && isPlayRightEndEffect && isDestroying == false)
		{
			// Set before starting so the fade coroutine runs only once.
			isDestroying = true;
			StartCoroutine(DestroyWithAlpha());
		}
	}

	void SetMaterialData(Material material)
	{
		float level = this.level.Evaluate(t) * levelCoef;
		float round = this.round.Evaluate(t) * roundCoef;
		float fetch = this.fetch.Evaluate(t) * fetchCoef;

		material.SetFloat("_Level", level);
		material.SetFloat("_RoundTrip", round);
		material.SetFloat("_Fetch", fetch);
	}

	IEnumerator DestroyWithAlpha()
	{
		// This local t shadows the field; alpha drops from 1 to 0 over about one second before the
		// object is destroyed.
		float t = 1.0f;
		yield return new WaitWhile(() =>
		{
			t = t - Time.deltaTime;
			widget.alpha = t;
			return t > 0.0f;
		});

		Destroy(gameObject);
	}
}
