/*
 * One-shot result holder: a producer reports success and a payload, and consumers may attach a
 * callback before or after that happens. invoke stores the outcome and, if a callback is waiting,
 * runs it once, then passes its handled flag to the optional after-invoke hook. callback runs at
 * once when a payload already exists and otherwise queues. CoroutinedTask lets a coroutine yield
 * until the task completes.
 */
using System;

public class ManagedTask<T> where T : class {
	private AfterInvokeFunc m_afterInvoeFunc;

	public delegate bool InvokeCallback (bool bSuccess, T invokeInfo);

	private InvokeCallback m_callback;
	private bool m_success;
	private T m_invokedInfo;

	public void invoke (bool bSuccess, T invokeInfo, AfterInvokeFunc afterInvokeFunc = null) {
		m_success = bSuccess;
		m_invokedInfo = invokeInfo;
		m_afterInvoeFunc = afterInvokeFunc;
		try {
			// A null payload counts as not yet delivered: queued callbacks stay queued and are not
			// run.
			if (m_invokedInfo != null) {
				if (m_callback != null) {
					bool handled = m_callback (m_success, m_invokedInfo);
					m_callback = null;
					if( m_afterInvoeFunc != null)
					{
						m_afterInvoeFunc(handled);
					}
					m_afterInvoeFunc = null;
				}
			}
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
	}

	public void callback (InvokeCallback cb) {
		try
		{
		if (m_invokedInfo != null) {
			m_callback = cb;
			bool handled = m_callback (m_success, m_invokedInfo);
			if( m_afterInvoeFunc != null)
			{
				m_afterInvoeFunc(handled);
			}
		} else {
			// Queued callbacks combine into one multicast delegate, and when several are queued,
			// the handled value passed on is the last one's return.
			m_callback += cb;
		}
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
	}

	public CoroutinedTask<T> ToCoroutine () {
		return new CoroutinedTask<T> (this);
	}

	public bool Success {
		get { return m_success; }
	}

	public T InvokedInfo {
		get { return m_invokedInfo; }
	}
}

public class CoroutinedTask<T> : UnityEngine.CustomYieldInstruction where T : class {
	private ManagedTask<T> m_task;
	bool finished;
	public CoroutinedTask(ManagedTask<T> task) {
		m_task = task;
		finished = false;
		task.callback (on_Callback);
	}

	public bool Success {
		get { return m_task.Success; }
	}
	
	public T InvokedInfo {
		get { return m_task.InvokedInfo; }
	}

	bool on_Callback (bool success, T result) {
		finished = true;
		return true;
	}

	public override bool keepWaiting {
		get {
			return !finished;
		}
	}
}
