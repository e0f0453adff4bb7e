using UnityEngine;

/// <summary>
/// Calls back once when reached: a delegate, a delegate with a stored parameter, or a method sent
/// by name to a GameObject.
/// </summary>
public class CCCallFunc : CCActionInstant
{
	public delegate void CallbackWithoutParam();
	public delegate void CallbackWithParam(object parameter);

	protected CallbackWithoutParam m_callback;
	protected CallbackWithParam m_callbackWithParam;
	protected GameObject m_listener;
	protected string m_method;
	protected object m_parameter;

	public static CCCallFunc Create(CallbackWithoutParam callback)
	{
		CCCallFunc pRet = new CCCallFunc();
		pRet.m_callback = callback;
		return pRet;
	}

	public static CCCallFunc Create(CallbackWithParam callback, object parameter)
	{
		CCCallFunc pRet = new CCCallFunc();
		pRet.m_callbackWithParam = callback;
		pRet.m_parameter = parameter;
		return pRet;
	}

	/// <summary>
	/// The method is sent with SendMessage; a listener without it is skipped silently.
	/// </summary>
	public static CCCallFunc Create(GameObject listener, string method, object parameter)
	{
		CCCallFunc pRet = new CCCallFunc();
		pRet.m_listener = listener;
		pRet.m_method = method;
		pRet.m_parameter = parameter;
		return pRet;
	}

	public override void update(float time)
	{
		execute();
	}

	public void execute()
	{
		if (m_callback != null)
		{
			m_callback();
		}
		else if (m_callbackWithParam != null)
		{
			m_callbackWithParam(m_parameter);
		}
		else if (m_listener != null && !string.IsNullOrEmpty(m_method))
		{
			m_listener.SendMessage(m_method, m_parameter, SendMessageOptions.DontRequireReceiver);
		}
	}

}
