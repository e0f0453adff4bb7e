using UnityEngine;

/// <summary>
/// CCActionTween is a interval action base on CCActionInterval.<br />
/// It animates the CCActionTween according to the following parameter : <br />
/// @param: duration seconds.<br />
/// @param: target is gameobject who will send message.<br />
/// @param: update function name of target that receiving this message, which the function's param is the tweenning result. 
/// @param: parameter that sent with the message.<br />
/// @param: from tweenning from this value<br />
/// @param: to tweenning to this value
///</summary>
public class CCActionTween : CCActionInterval
{
	public delegate void TweenWithParam(double value, object parameter);
	public delegate void TweenWithoutParam(double value);
	protected GameObject m_tweenTarget;
	protected string m_tweenUpdate;
	protected object m_parameter;
	protected event TweenWithParam m_tweenWithParam;
	protected event TweenWithoutParam m_tweenWithoutParam;

	protected double m_dFrom;
	protected double m_dTo;
	protected bool m_bInteger;

	//balance value to record the tween progress 
	protected double m_dDelta;
	//assist value to complete the tweening 
	protected long m_longValueStamp;

	/// <summary>
	/// Integer tweens keep their ends as doubles; isInteger only changes how update reports values.
	/// </summary>
	protected CCActionTween(float duration, double from, double to, bool isInteger)
	{
		initWithDuration(duration);

		m_tweenWithoutParam = null;
		m_tweenWithParam = null;
		m_tweenTarget = null;
		m_tweenUpdate = null;
		m_parameter = null;

		m_dFrom = from;
		m_dTo = to;
		m_bInteger = isInteger;
	}

	/** @param target is gameobject who will send message. */
	/** @param update function name of target that receiving this message, which the function's param is the tweenning result. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, GameObject target, string update, double from, double to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, false);
		pRet.m_tweenTarget = target;
		pRet.m_tweenUpdate = update;
		pRet.m_parameter = null;
		return pRet;
	}
	/** @param target is gameobject who will send message. */
	/** @param update function name of target that receiving this message, which the function's param is the tweenning result. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, GameObject target, string update, long from, long to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, true);
		pRet.m_tweenTarget = target;
		pRet.m_tweenUpdate = update;
		pRet.m_parameter = null;
		return pRet;
	}
	/** @param target is gameobject who will send message. */
	/** @param update function name of target that receiving this message, which the function's param is the tweenning result. */
	/** @param parameter value that was sent with the message. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, GameObject target, string update, object parameter, double from, double to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, false);
		pRet.m_tweenTarget = target;
		pRet.m_tweenUpdate = update;
		pRet.m_parameter = parameter;
		return pRet;
	}
	/** @param target is gameobject who will send message. */
	/** @param update function name of target that receiving this message, which the function's param is the tweenning result. */
	/** @param parameter value that was sent with the message. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, GameObject target, string update, object parameter, long from, long to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, true);
		pRet.m_tweenTarget = target;
		pRet.m_tweenUpdate = update;
		pRet.m_parameter = parameter;
		return pRet;
	}
	/** @param TweenWithoutParam Tween update callback function which will invoked every frame with param value that interpolated. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, TweenWithoutParam tweenUpdate, double from, double to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, false);
		pRet.m_tweenWithoutParam = tweenUpdate;
		return pRet;
	}
	/** @param TweenWithoutParam Tween update callback function which will invoked every frame with param value that interpolated. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, TweenWithoutParam tweenUpdate, long from, long to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, true);
		pRet.m_tweenWithoutParam = tweenUpdate;
		return pRet;
	}
	/** @param TweenWithoutParam Tween update callback function which will invoked every frame with param value that interpolated. */
	/** @param parameter value that was sent with that callback. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, TweenWithParam tweenUpdate, object parameter, double from, double to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, false);
		pRet.m_tweenWithParam = tweenUpdate;
		pRet.m_parameter = parameter;
		return pRet;
	}
	/** @param TweenWithoutParam Tween update callback function which will invoked every frame with param value that interpolated. */
	/** @param parameter value that was sent with that callback. */
	/** @param from tweenning from this value */
	/** @param to tweenning to this value */
	/** @return A pointer to CCActionTween object. */
	public static CCActionTween Create(float duration, TweenWithParam tweenUpdate, object parameter, long from, long to)
	{
		CCActionTween pRet = new CCActionTween(duration, from, to, true);
		pRet.m_tweenWithParam = tweenUpdate;
		pRet.m_parameter = parameter;
		return pRet;
	}

	public override void startWithTarget(GameObject pTarget)
	{
		base.startWithTarget(pTarget);

		// Taken at start rather than in the constructor, so a restarted action recomputes from the
		// stored ends.
		m_dDelta = m_dTo - m_dFrom;
		// The stamp is the next whole value to send; starting at from means the first update
		// always sends the start value.
		m_longValueStamp = (long)m_dFrom;
	}
	public override void update(float dt)
	{
		// Rewritten as from + delta * dt, so dt 0 gives from and dt 1 gives exactly m_dTo.
		// Example: from 10, to 50, dt 0.25 gives 50 - 40 * 0.75 = 20.
		double dInterpolatedValue = m_dTo - (m_dDelta * (1 - dt));

		// In integer mode every whole value crossed since the last frame is sent once, in order,
		// so a long frame never skips a step. Example: from 1 to 5 with one frame jumping dt from
		// 0 to 1 sends 1, 2, 3, 4, 5.
		if (m_bInteger)
		{
			long interpolatedInt = (long)dInterpolatedValue;

			// The stamp walks toward the target, so the loop direction must match the sign of the
			// delta; a downward tween counts down.
			if (m_dFrom <= m_dTo)
			{
				while (m_longValueStamp <= interpolatedInt)
				{
					notify(m_longValueStamp);
					m_longValueStamp++;
				}
			}
			else
			{
				while (m_longValueStamp >= interpolatedInt)
				{
					notify(m_longValueStamp);
					m_longValueStamp--;
				}
			}
		}
		else
		{
			notify(dInterpolatedValue);
		}
	}

	/// <summary>
	/// Only one sink is used: a target GameObject wins over the delegates, and the parameterless
	/// delegate wins over the one with a parameter.
	/// </summary>
	private void notify(double value) 
	{
		if (m_tweenTarget != null)
		{
			// With a parameter the receiver gets one object[] of { value, parameter }, so its
			// method must take object[] instead of a double.
			if (m_parameter == null)
			{
				// DontRequireReceiver means a misspelled method name fails silently rather than
				// logging an error.
				m_tweenTarget.SendMessage(m_tweenUpdate, value, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				m_tweenTarget.SendMessage(m_tweenUpdate, new object[] { value, m_parameter }, SendMessageOptions.DontRequireReceiver);
			}

		}
		else if (m_tweenWithoutParam != null)
		{
			m_tweenWithoutParam(value);
		}
		else if (m_tweenWithParam != null)
		{
			m_tweenWithParam(value, m_parameter);
		}
	}

	/// <summary>
	/// Editor data layout: strings[0] is the method name, floats[0] and floats[1] are from and to.
	/// The get calls resize the stored arrays to these lengths.
	/// </summary>
	public static CCActionTween Create(CCTask.Action actionData)
	{
		return Create(actionData.duration, actionData.target, actionData.getString(1)[0], actionData.getFloat(2)[0], actionData.getFloat(2)[1]);
	}
}
