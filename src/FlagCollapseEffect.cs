using UnityEngine;

/// <summary>
/// Keeps a flag on a collapsing building: it sinks as far as the target sinks, and once told the
/// building has dropped past it (type 2) it falls over to one side.
/// </summary>
public class FlagCollapseEffect : MonoBehaviour {

	const float fallSpeed = 180f;
	const float fallAngle = 90f;

	private int effectStep;
	private Transform flowTarget;
	private float flowTargetStartY;
	private float startY;
	private bool fallRight = true;
	private float fallen;

	/// <summary>
	/// The object whose drop the flag follows; both start heights are taken now.
	/// </summary>
	public void setFlowTarget(Transform flowTarget) {
		this.flowTarget = flowTarget;
		flowTargetStartY = flowTarget.position.y;
		startY = transform.position.y;
	}

	/// <summary>
	/// true falls to the right (clockwise), false to the left.
	/// </summary>
	public void setCollapseDirection(bool right) {
		fallRight = right;
	}

	/// <summary>
	/// Sent by the building each frame as it collapses: 1 while above the flag, 2 once below.
	/// </summary>
	public void flagCollapseEffectType(int type) {
		effectStep = type;
	}

	void Update() {
		if (flowTarget == null) {
			return;
		}

		float drop = flowTargetStartY - flowTarget.position.y;
		transform.position = new Vector3(transform.position.x, startY - drop, transform.position.z);

		if (effectStep == 2 && fallen < fallAngle) {
			float step = Mathf.Min(fallSpeed * Time.deltaTime, fallAngle - fallen);
			fallen += step;
			transform.Rotate(new Vector3(0, 0, fallRight ? -step : step));
		}
	}
}
