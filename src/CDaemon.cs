/*
 * Lazily created singleton: the first Instance access adds a T component to a shared "#Daemon"
 * GameObject that survives scene loads. Destroying the instance marks quitting, after which
 * Instance logs an exception and returns the cleared instance. The static state is separate for
 * each T.
 */
using System;
using UnityEngine;

public abstract class CDaemon<T> : MonoBehaviour where T : MonoBehaviour
{
	public static bool isQuitting {get; private set;}
	
	public static T Create()
	{
		return Instance;
	}

	private static T m_Instance;
	public static T Instance
	{
		get
		{
			if(isQuitting)
			{
                UnityEngine.Debug.LogException(new Exception(string.Format("It is invalid to create CDaemon<{0}> on application quit.",typeof(T).Name)));
				return m_Instance;
			}
			
			if(m_Instance == null)
			{
				var objDaemon = GameObject.Find("#Daemon");
				if(null == objDaemon)
				{
					objDaemon = new GameObject("#Daemon");
				}
				m_Instance = objDaemon.AddComponent<T>();
				DontDestroyOnLoad(objDaemon);
			}
			
			return m_Instance;
		}
	}
	
	protected void OnDestroy()
	{
		m_Instance = null;
		isQuitting = true;
	}
}
